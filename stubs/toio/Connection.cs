// Stand-in for the toio SDK (scanning and connecting; the SDK reaches toio cubes, a device over Bluetooth,
// not available here): written from ToioMain's calls, not the maker's code.
// The scan finds one simulated cube after a short delay of virtual time; Scan/Connect return Tasks that
// complete at the end of a later EngineLoop frame, so awaiting code continues on the main thread.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace toio
{
    public enum ConnectType { Auto }

    public interface BLEPeripheralInterface { }

    class SimulatedPeripheral : BLEPeripheralInterface { }

    public class NearestScanner
    {
        /// <summary>Stand-in only: when true a scan finds no cube and ends with null after 3 s.</summary>
        public static bool FindNothing;

        static NearestScanner() { EngineLoop.OnReset += SimTimer.Reset; }

        public NearestScanner(ConnectType type) { }

        public Task<BLEPeripheralInterface> Scan()
        {
            bool none = FindNothing;
            return SimTimer.After<BLEPeripheralInterface>(none ? 3f : 0.5f, () => none ? null : new SimulatedPeripheral());
        }
    }

    public class CubeConnecter
    {
        public CubeConnecter(ConnectType type) { }

        /// <summary>The connected cube after 0.5 s; null at once for no peripheral.</summary>
        public Task<Cube> Connect(BLEPeripheralInterface peripheral)
        {
            if (peripheral == null)
                return Task.FromResult<Cube>(null);
            return SimTimer.After(0.5f, () => Cube.ConnectSimulated());
        }

        public void Disconnect(Cube cube)
        {
            cube.DisconnectSimulated();
        }
    }

    /// <summary>Completes a task at the end of the first frame at or after a virtual-time delay.
    /// EngineLoop.Reset drops pending tasks, disconnects the cube and clears FindNothing.</summary>
    static class SimTimer
    {
        static int generation;

        internal static void Reset()
        {
            generation++;
            NearestScanner.FindNothing = false;
            if (Cube.Current != null)
                Cube.Current.DisconnectSimulated();
        }

        internal static Task<T> After<T>(float seconds, Func<T> result)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            float due = Time.time + seconds;
            int gen = generation;
            Action check = null;
            check = () =>
            {
                if (gen == generation && Time.time < due)
                    return;
                EngineLoop.EndOfFrame -= check;
                if (gen == generation)
                    tcs.SetResult(result());
            };
            EngineLoop.EndOfFrame += check;
            return tcs.Task;
        }
    }
}
