/*
 * Program panel component that only caches the CanvMain instance in Awake. Its Start and Update do
 * nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ObdeMex;

namespace ProgrammingBlock
{
    /// <summary>
    /// プログラムパネル
    /// </summary>
    public class PanelProgram : MonoBehaviour
    {
        // メインキャンバス
        private CanvMain main;

        void Awake()
        {
            main = CanvMain.getCanvMain();
        }

        private void Start()
        {
        }

        void Update()
        {
        }
    }
} // end of namespace ProgrammingBlock
