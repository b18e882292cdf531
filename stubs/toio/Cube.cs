// Stand-in for the toio SDK (toio.Cube; the SDK drives toio cubes, a device reached over Bluetooth, not
// available here): written from ToioMain's calls, not the maker's code.
// One simulated cube on a mat. Mat coordinates: x right, y down, angle in degrees clockwise from +x.
// The simulation advances lazily up to UnityEngine.Time.time on every read and at each EngineLoop.EndOfFrame,
// in steps of 10 ms, so target-move callbacks fire during frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace toio
{
    public class Cube
    {
        public enum ORDER_TYPE { Strong }
        public enum TargetMoveType { RoundBeforeMove, RotatingMove }
        public enum TargetSpeedType { VariableSpeed }
        public enum TargetRotationType { Original, RelativeClockwise, RelativeCounterClockwise, AbsoluteLeastAngle, NotRotate }
        public enum TargetMoveRespondType { Normal, ToioIDmissed }

        public struct SoundOperation
        {
            public readonly int durationMs;
            public readonly byte volume;
            public readonly byte note_number;

            public SoundOperation(int durationMs, byte volume, byte note_number)
            {
                this.durationMs = durationMs;
                this.volume = volume;
                this.note_number = note_number;
            }
        }

        public class CallbackProvider<T1, T2, T3>
        {
            readonly List<KeyValuePair<string, Action<T1, T2, T3>>> listeners = new List<KeyValuePair<string, Action<T1, T2, T3>>>();

            public void AddListener(string key, Action<T1, T2, T3> action)
            {
                RemoveListener(key);
                listeners.Add(new KeyValuePair<string, Action<T1, T2, T3>>(key, action));
            }

            public void RemoveListener(string key) { listeners.RemoveAll(l => l.Key == key); }

            public void ClearListener() { listeners.Clear(); }

            public void Notify(T1 a, T2 b, T3 c)
            {
                foreach (var l in listeners.ToArray())
                    l.Value(a, b, c);
            }
        }

        const double UnitsPerSpeed = 2.0;   // mat units per second for one unit of motor speed
        const double WheelBase = 20.0;      // mat units between the two wheels
        const double StepSeconds = 0.01;

        /// <summary>Stand-in only: the cube connected last (null once it is disconnected).</summary>
        public static Cube Current { get; private set; }

        /// <summary>Stand-in only: the mat the cube stands on (default: toio collection front, 45..455).</summary>
        public int MatXMin = 45, MatXMax = 455, MatYMin = 45, MatYMax = 455;

        // Settable only in the stand-in (a test presses the button, reports a collision or cuts the link).
        public bool isConnected { get; set; }
        public bool isPressed { get; set; }
        public bool isCollisionDetected { get; set; }

        public CallbackProvider<Cube, int, TargetMoveRespondType> targetMoveCallback { get; } = new CallbackProvider<Cube, int, TargetMoveRespondType>();

        double px = 250, py = 250, pa;      // position and heading
        double simTime;
        bool advancing;
        double left, right, moveEnd;        // Move order
        bool targeting, finalTurnPhase;     // TargetMove order
        double tx, ty, speed, startAngle, angleArg, finalTurn;
        int configID;
        TargetMoveType moveType;
        TargetRotationType rotationType;
        (int r, int g, int b) led;
        double ledEnd = double.MaxValue;

        Cube() { }

        // Position and angle: settable only in the stand-in (a test places the cube).
        public int x { get { Advance(); return (int)Math.Round(px); } set { Advance(); px = value; } }
        public int y { get { Advance(); return (int)Math.Round(py); } set { Advance(); py = value; } }
        public int angle { get { Advance(); return Mod360((int)Math.Round(pa)); } set { Advance(); pa = value; } }

        /// <summary>True while the cube stands inside the mat.</summary>
        public bool isGrounded
        {
            get { Advance(); return px >= MatXMin && px <= MatXMax && py >= MatYMin && py <= MatYMax; }
        }

        /// <summary>Stand-in only: the LED colour, (0, 0, 0) while off.</summary>
        public (int r, int g, int b) LedColor { get { Advance(); return led; } }

        /// <summary>Stand-in only: the last PlaySound order.</summary>
        public SoundOperation[] LastSoundOperations { get; private set; }
        public int LastSoundRepeat { get; private set; }

        /// <summary>Stand-in only: the last PlayPresetSound order (id -1: none yet).</summary>
        public int LastPresetSoundId { get; private set; } = -1;
        public int LastPresetSoundVolume { get; private set; }

        /// <summary>Stand-in only: the last sound order of either kind as text, e.g. "note 60 500ms vol 10 x1", "preset 3 vol 10".</summary>
        public string LastSound { get; private set; }

        internal static Cube ConnectSimulated()
        {
            var cube = new Cube { isConnected = true, simTime = Time.time };
            EngineLoop.EndOfFrame += cube.Advance;
            return Current = cube;
        }

        internal void DisconnectSimulated()
        {
            Advance();
            isConnected = false;
            left = right = 0;
            targeting = false;
            EngineLoop.EndOfFrame -= Advance;
            if (Current == this)
                Current = null;
        }

        /// <summary>Position and angle are always current here, so the notification setting has no effect.</summary>
        public void ConfigSensorIDNotification(int intervalMs) { }

        /// <summary>Sensor values (collision) are always current here.</summary>
        public void RequestSensor(ORDER_TYPE order) { }

        /// <summary>Motor speeds (mat units/s = speed * 2); durationMs 0 = until the next order.</summary>
        public void Move(int left, int right, int durationMs, ORDER_TYPE order)
        {
            Advance();
            if (!isConnected)
                return;
            targeting = false;
            this.left = left;
            this.right = right;
            moveEnd = durationMs > 0 ? simTime + durationMs / 1000.0 : double.MaxValue;
        }

        public void TargetMove(int targetX, int targetY, int targetAngle, int configID, int timeOut, TargetMoveType targetMoveType,
            int maxSpd, TargetSpeedType targetSpeedType, TargetRotationType targetRotationType, ORDER_TYPE order)
        {
            Advance();
            if (!isConnected)
                return;
            left = right = 0;
            targeting = true;
            finalTurnPhase = false;
            tx = targetX;
            ty = targetY;
            angleArg = targetAngle;
            startAngle = pa;
            this.configID = configID;
            moveType = targetMoveType;
            rotationType = targetRotationType;
            speed = maxSpd * UnitsPerSpeed;
        }

        public void TurnLedOn(int red, int green, int blue, int durationMs, ORDER_TYPE order)
        {
            Advance();
            if (!isConnected)
                return;
            led = (red, green, blue);
            ledEnd = durationMs > 0 ? simTime + durationMs / 1000.0 : double.MaxValue;
        }

        public void TurnLedOff(ORDER_TYPE order)
        {
            if (isConnected)
                led = (0, 0, 0);
        }

        public void PlaySound(int repeatCount, SoundOperation[] operations, ORDER_TYPE order)
        {
            if (!isConnected)
                return;
            LastSoundRepeat = repeatCount;
            LastSoundOperations = operations;
            LastSound = string.Join(", ", Array.ConvertAll(operations, o => "note " + o.note_number + " " + o.durationMs + "ms vol " + o.volume)) + " x" + repeatCount;
        }

        public void PlayPresetSound(int soundId, int volume, ORDER_TYPE order)
        {
            if (!isConnected)
                return;
            LastPresetSoundId = soundId;
            LastPresetSoundVolume = volume;
            LastSound = "preset " + soundId + " vol " + volume;
        }

        void Advance()
        {
            if (advancing)
                return;
            advancing = true;
            try
            {
                double now = Time.time;
                while (simTime < now)
                {
                    double dt = Math.Min(StepSeconds, now - simTime);
                    Step(dt);
                    simTime += dt;
                }
            }
            finally { advancing = false; }
        }

        void Step(double dt)
        {
            if (simTime >= ledEnd)
            {
                led = (0, 0, 0);
                ledEnd = double.MaxValue;
            }
            if (targeting)
            {
                StepTarget(dt);
                return;
            }
            double run = Math.Min(dt, moveEnd - simTime);
            if (run <= 0)
            {
                left = right = 0;
                return;
            }
            // Differential drive: the mean wheel speed moves, the difference turns (left faster = clockwise).
            double vl = left * UnitsPerSpeed, vr = right * UnitsPerSpeed, v = (vl + vr) / 2, rad = pa * Math.PI / 180;
            px += v * Math.Cos(rad) * run;
            py += v * Math.Sin(rad) * run;
            pa += (vl - vr) / WheelBase * 180 / Math.PI * run;
        }

        // TargetMove: turn towards the target then drive (RoundBeforeMove) or both at once (RotatingMove),
        // then the final turn; turning runs with the wheels at +-maxSpd.
        void StepTarget(double dt)
        {
            if (!(px >= MatXMin && px <= MatXMax && py >= MatYMin && py <= MatYMax))
            {
                EndTarget(TargetMoveRespondType.ToioIDmissed);
                return;
            }
            double maxTurn = 2 * speed / WheelBase * 180 / Math.PI * dt;
            if (!finalTurnPhase)
            {
                double dx = tx - px, dy = ty - py, dist = Math.Sqrt(dx * dx + dy * dy);
                bool reached = dist < 1e-6;
                if (!reached)
                {
                    double turn = Least(Math.Atan2(dy, dx) * 180 / Math.PI - pa);
                    pa += Math.Clamp(turn, -maxTurn, maxTurn);
                    if (moveType == TargetMoveType.RotatingMove || Math.Abs(turn) <= maxTurn)
                    {
                        double len = speed * dt;
                        reached = len >= dist;
                        px = reached ? tx : px + dx / dist * len;
                        py = reached ? ty : py + dy / dist * len;
                    }
                }
                if (reached)
                {
                    finalTurnPhase = true;
                    switch (rotationType)
                    {
                        case TargetRotationType.Original: finalTurn = Least(startAngle - pa); break;
                        case TargetRotationType.AbsoluteLeastAngle: finalTurn = Least(angleArg - pa); break;
                        case TargetRotationType.RelativeClockwise: finalTurn = Mod360(startAngle + angleArg - pa); break;
                        case TargetRotationType.RelativeCounterClockwise: finalTurn = -Mod360(pa - (startAngle - Math.Abs(angleArg))); break;
                        default: finalTurn = 0; break;
                    }
                }
                return;
            }
            double t = Math.Clamp(finalTurn, -maxTurn, maxTurn);
            pa += t;
            finalTurn -= t;
            if (finalTurn == 0)
                EndTarget(TargetMoveRespondType.Normal);
        }

        void EndTarget(TargetMoveRespondType response)
        {
            targeting = false;
            targetMoveCallback.Notify(this, configID, response);
        }

        static double Least(double degrees) { return Mod360(degrees + 180) - 180; }

        static double Mod360(double degrees) { return ((degrees % 360) + 360) % 360; }

        static int Mod360(int degrees) { return ((degrees % 360) + 360) % 360; }
    }
}
