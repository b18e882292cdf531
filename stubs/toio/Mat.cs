// Stand-in for the toio SDK (toio.Simulator.Mat; the SDK drives toio cubes, a device reached over Bluetooth,
// not available here): written from ToioMain's calls, not the maker's code.
// A plain component holding the mat type and its coordinate range; the named types set their range.
using UnityEngine;

namespace toio.Simulator
{
    public class Mat : MonoBehaviour
    {
        public enum MatType { toio_collection_front, toio_collection_back, simple_playmat, Custom }

        MatType type = MatType.toio_collection_front;

        public int xMin = 45, xMax = 455, yMin = 45, yMax = 455;

        /// <summary>Setting a named type sets its range; Custom keeps the range the caller sets.</summary>
        public MatType matType
        {
            get { return type; }
            set
            {
                type = value;
                if (value == MatType.toio_collection_front) { xMin = 45; xMax = 455; yMin = 45; yMax = 455; }
                else if (value == MatType.toio_collection_back) { xMin = 545; xMax = 955; yMin = 45; yMax = 455; }
                else if (value == MatType.simple_playmat) { xMin = 98; xMax = 402; yMin = 142; yMax = 358; }
            }
        }
    }
}
