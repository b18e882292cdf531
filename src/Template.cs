using UnityEngine;

namespace ProgrammingBlock
{
    public class Template : MonoBehaviour
    {
        CanvMain main;

        void Awake()
        {
            // CanvMain.getCanvMain() is read in Awake so the reference is in place before any
            // Start or Update runs.
            main = CanvMain.getCanvMain();

        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
