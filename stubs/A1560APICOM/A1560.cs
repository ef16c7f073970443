// STAND-IN: the A1560 acquisition device and its API cannot be had here. This plain replacement
// offers the members the program calls and simulates a device; the vendor's interop assembly
// takes its place on a real installation. It opens no network connection.
using System;
using System.Threading;

namespace A1560APICOM
{
    /// <summary>
    /// One acquisition: the samples of an A-scan and its three CTP values.
    /// </summary>
    public class AcquisitionData
    {
        public short[] Vector { set; get; }
        public int[] Ctp { set; get; }
    }

    public interface IA1560
    {
        void Connect(string ip);
    }

    /// <summary>
    /// Simulated device: from Connect until Dispose it acquires every IntervalMilliseconds. Two
    /// probes fire in turn at each of AngleSteps positions of a full turn; Ctp[0] counts
    /// acquisitions, Ctp[1] is the angle in degrees, Ctp[2] is 0.
    /// </summary>
    public class A1560 : IA1560, IDisposable
    {
        public const int IntervalMilliseconds = 2;
        public const int AngleSteps = 180;
        public const int VectorLength = 256;

        public event Action<AcquisitionData> DataReceived;

        Thread _thread;
        volatile bool _stopped;

        public void Connect(string ip)
        {
            if (_thread != null)
            {
                return;
            }
            _thread = new Thread(Acquire) { IsBackground = true, Name = "A1560 " + ip };
            _thread.Start();
        }

        void Acquire()
        {
            for (var counter = 0; !_stopped; counter++)
            {
                var angle = (counter / 2 % AngleSteps) * 360 / AngleSteps;
                var theta = angle * Math.PI / 180;
                // Both probes peak at 800 somewhere in the turn, at different angles.
                var amplitude = 500 + 300 * (counter % 2 == 0 ? Math.Sin(theta) : Math.Cos(theta));
                var vector = new short[VectorLength];
                for (var i = 0; i < VectorLength; i++)
                {
                    // Front echo at the start, back wall echo around sample 150.
                    var shape = Math.Exp(-i / 4.0) * Math.Cos(i * 0.8)
                        + 0.6 * Math.Exp(-Math.Pow((i - 150) / 6.0, 2)) * Math.Sin(i * 0.8);
                    vector[i] = (short) Math.Round(amplitude * shape);
                }
                try
                {
                    DataReceived?.Invoke(new AcquisitionData { Vector = vector, Ctp = new[] { counter, angle, 0 } });
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
                Thread.Sleep(IntervalMilliseconds);
            }
        }

        public void Dispose()
        {
            _stopped = true;
            _thread?.Join();
        }
    }
}
