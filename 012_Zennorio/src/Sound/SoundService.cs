using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using System.IO;
using System.Media;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Sound
{
    /// <summary>
    /// Service for loading and playing sounds.
    /// </summary>
    internal class SoundService : ServiceBase, ISoundService
    {
        /// <summary>
        /// Guards the queue, the sound dictionary, and the checking and starting of the worker.
        /// </summary>
        private readonly object syncLock;
        private readonly List<ISound> queue;
        private readonly BackgroundWorker bgWorker;
        private ISound soundPlaying;
        private const string SoundDir = "Sounds";         
        private readonly Dictionary<string, ISound> sounds;
        private ITranslator translator;

        /// <summary>
        /// Initializes a new instance of the <see cref="Zennorio.Sound.SoundService"/> class.
        /// </summary>
        public SoundService()
        {
            this.syncLock = new object();
            this.queue = new List<ISound>();
            this.bgWorker = new BackgroundWorker();

            this.bgWorker.WorkerReportsProgress = false;
            this.bgWorker.WorkerSupportsCancellation = false;

            this.bgWorker.DoWork += OnDoWork;
            this.bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnWorkerCompleted);

            this.sounds = new Dictionary<string, ISound>();
        }

        /// <summary>
        /// Used for setting up services so that they can discover and anchor to other services.
        /// </summary>
        /// <param name="registry"></param>
        public override void OnRegister(IRegistry registry)
        {
            base.OnRegister(registry);

            this.translator = Registry.GetPrefered<ITranslator>();

            this.translator.LanguageChanged += OnLanguageChanged;
            // Runs the handler once by hand so the sounds exist before the first language change.
            this.OnLanguageChanged(this.translator, EventArgs.Empty);
        }

        /// <summary>
        /// Try to start playing the sounds in the queue.
        /// </summary>
        private void TryStart()
        {
            this.PushAndStart(null);
        }

        /// <summary>
        /// Add sound to the queue and start playing if possible.
        /// </summary>
        /// <param name="sound">Sound.</param>
        private void PushAndStart(ISound sound)
        {
            lock (this.syncLock)
            {
                if (sound != null)
                {
                    this.queue.Add(sound);
                }

                // Starting is checked under the lock together with the queue, so two callers
                // cannot both start the worker.
                if ((this.queue.Count != 0) && (!this.bgWorker.IsBusy))
                {
                    this.bgWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        ///  Try to get a sound from the queue.
        /// </summary>
        /// <returns><c>true</c> if the sound has been returned, <c>false</c> otherwise (queue might be empty)</returns>
        /// <param name="sound">Sound.</param>
        private bool TryPop(out ISound sound)
        {
            lock (this.syncLock)
            {
                if (this.queue.Count != 0)
                {
                    // First in, first out: sounds play in the order they were queued.
                    sound = this.queue[0];
                    this.queue.RemoveAt(0);
                    return true;
                }

                sound = null;
                return false;
            }
        }

        /// <summary>
        /// Clear the queue and stop sound that is playing (if any).
        /// </summary>
        private void PopAndStopAll()
        {
            lock (this.syncLock)
            {
                // Stop ends the current sound; the worker then finds the queue empty and finishes.
                ISound playing = this.soundPlaying;

                if (playing != null)
                {
                    playing.Stop();
                }

                this.queue.Clear();
            }
        }

        /// <summary>
        /// This method will be run in a different thread to play the sounds in the queue.
        /// </summary>
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            ISound sound;

            while (this.TryPop(out sound))
            {
                if (sound != null)
                {
                    // Published atomically because PopAndStopAll reads it from another thread
                    // while the sound plays.
                    Interlocked.Exchange(ref this.soundPlaying, sound);
                    sound.PlaySync();
                    Interlocked.Exchange(ref this.soundPlaying, null);
                }
            }
        }

        /// <summary>
        /// Handle BackgroudWorker state.
        /// </summary>
        private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An item queued after the last TryPop but while IsBusy was still true would otherwise
            // stay stuck; restarting here picks it up.
            Interlocked.Exchange(ref this.soundPlaying, null);

            this.TryStart();
        }

        /// <summary>
        /// Create sounds.
        /// </summary>
        private void CreateSounds()
        {
            lock (this.syncLock)
            {
                // Old Sound objects are dropped without being disposed, and sounds already in the
                // queue still play the old files.
                this.sounds.Clear();

                string soundPath = Path.Combine(Registry.GetPrefered<IApplicationPaths>().AppRootDir, SoundDir);
                var catalog = translator.GetCatalog(SoundDir);

                foreach (string key in catalog.AllKeys)
                {
                    // The catalog text for each key is the WAV file name for the current language.
                    Sound sound = new Sound(Path.Combine(soundPath, catalog.GetText(key)));
                    this.sounds.Add(key, sound);
                }

                // Loading runs off the calling thread so a language change does not block;
                // PlaySync loads anything that is not ready yet.
                var toLoad = new List<ISound>(this.sounds.Values);
                ThreadPool.QueueUserWorkItem(state =>  // thread pool thread
                {
                    foreach (var sound in toLoad)
                    {
                        sound.LoadSync();
                    }
                });
            }
        }

        /// <summary>
        /// Handle change of language.
        /// </summary>
        private void OnLanguageChanged(object sender, EventArgs e)
        {
            this.CreateSounds();
        }

        /// <summary>
        /// Get sound from catalog.
        /// </summary>
        /// <param name="key">Sound key.</param>
        public ISound this[string key]
        {
            get
            {
                lock (this.syncLock)
                {
                    // Throws KeyNotFoundException for a key missing from the current catalog.
                    return this.sounds[key];
                }
            }
        }

        /// <summary>
        /// Queue the sound for playing. This method returns immediately
        /// and the sound is played asynchronously at some later time.
        /// </summary>
        /// <param name="sound">Sound.</param>
        public void QueueForAsyncPlay(ISound sound)
        {
            Ensure.IsNotNull(sound, nameof(sound));
            this.PushAndStart(sound);
        }

        /// <summary>
        /// Stop playing and clear the queue.
        /// </summary>
        public void StopAndClearQueue()
        {
            this.PopAndStopAll();
        }
    }
}
