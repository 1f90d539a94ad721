using System.Media;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Sound
{
    /// <summary>
    /// Concrete wrapper class for playing a WAV file.
    /// </summary>
    internal class Sound : DisposableObject, ISound
    {
        private SoundPlayer soundPlayer;

        /// <summary>
        /// Initializes a new instance of the <see cref="Zennorio.Sound.Sound"/> class.
        /// </summary>
        /// <param name="wavFile">The WAV file to load from.</param>
        internal Sound(string wavFile)
        {
            this.soundPlayer = new SoundPlayer(wavFile);
        }

        /// <summary>
        /// Dispose of all resources.
        /// </summary>
        /// <param name="bIsDisposing">If set to <c>true</c> the method is called from Dispose,
        /// otherwise from the destructor.</param>
        protected override void Dispose(bool bIsDisposing)
        {
            // RaiseDisposing is called only on the first dispose; the player is released only on
            // an explicit Dispose, not from the finalizer.
            if (!this.IsDisposed)
            {
                RaiseDisposing(bIsDisposing);

                if (bIsDisposing && this.soundPlayer != null)
                {
                    this.soundPlayer.Dispose();
                    this.soundPlayer = null;
                }
            }

            base.Dispose(bIsDisposing);
        }

        /// <summary>
        /// Gets a value indicating whether load has finished.
        /// </summary>
        /// <value><c>true</c> if load has finished; otherwise, <c>false</c>.</value>
        public bool IsLoaded
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");

                return this.soundPlayer.IsLoadCompleted;
            }
        }

        /// <summary>
        /// Blocks execution until loading has finished.
        /// </summary>
        public void LoadSync()
        {
            Ensure.IsNotDisposed(this, "this");

            if (!this.soundPlayer.IsLoadCompleted)
            {
                // Load blocks until the WAV file has been read; a missing file throws here.
                this.soundPlayer.Load();
            }
        }

        /// <summary>
        /// Plays the sound synchronously.
        /// </summary>
        public void PlaySync()
        {
            Ensure.IsNotDisposed(this, "this");

            // Loads first if the background preload has not finished, so playback does not depend
            // on that order.
            if (!this.soundPlayer.IsLoadCompleted)
            {
                this.soundPlayer.Load();
            }

            this.soundPlayer.PlaySync();
        }

        /// <summary>
        /// Stops a playing sound.
        /// </summary>
        public void Stop()
        {
            Ensure.IsNotDisposed(this, "this");

            this.soundPlayer.Stop();
        }
    }
}
