// Stand-in for Managed DirectX 9's AudioVideoPlayback, a media player that is not rebuilt here. It
// checks that its file is there, keeps its settings and plays to nowhere: once played it runs
// until it is stopped.
using System.IO;

namespace Microsoft.DirectX.AudioVideoPlayback
{
    public class Audio
    {
        public double CurrentPosition;

        /// <summary>
        /// Attenuation in hundredths of a decibel. It is only kept.
        /// </summary>
        public int Volume;

        public Audio(string fileName)
        {
            File.ReadAllBytes(fileName);
            Stopped = true;
        }

        public bool Stopped { get; private set; }

        public void Play()
        {
            Stopped = false;
        }

        public void Stop()
        {
            Stopped = true;
        }
    }
}
