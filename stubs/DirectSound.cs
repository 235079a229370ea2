// Stand-in for Managed DirectX 9's DirectSound, a sound device that is not rebuilt here. Buffers
// read their file, so a missing one fails as it would on the real device, and play to nowhere.
using System.IO;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectSound
{
    public enum CooperativeLevel { Normal }

    public enum BufferPlayFlags { Default }

    public class Device
    {
        public void SetCooperativeLevel(Control owner, CooperativeLevel level)
        {
        }
    }

    public class SecondaryBuffer
    {
        /// <summary>
        /// Left to right balance, from -10000 to 10000. It is only kept.
        /// </summary>
        public int Pan;

        public SecondaryBuffer(string fileName, Device device)
        {
            File.ReadAllBytes(fileName);
        }

        public void Play(int priority, BufferPlayFlags flags)
        {
        }
    }
}
