// Stands in for Android.Media of Mono.Android: ExifInterface (reads a JPEG's real EXIF
// orientation through SkiaSharp), MediaRecorder (writes a real small audio file, a WAV of a
// quiet tone as long as the recording, to the output path) and MediaPlayer (prints ">> play: FILE").
using System;
using System.Diagnostics;
using System.IO;
using CareWorker.Host;
using SkiaSharp;

namespace Android.Media
{
    public enum Orientation { Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4, Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8 }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        readonly int orientation;

        public ExifInterface(string filename)
        {
            if (filename == null) throw new ArgumentNullException(nameof(filename), "filename cannot be null");
            if (!File.Exists(filename)) throw new FileNotFoundException(filename);
            using (var codec = SKCodec.Create(filename))
                orientation = codec == null ? 0 : (int)codec.EncodedOrigin;
        }

        /// <summary>
        /// Any tag but Orientation gives defaultValue, unlike Android, which reads the other EXIF
        /// tags too.
        /// </summary>
        public int GetAttributeInt(string tag, int defaultValue) => tag == TagOrientation && orientation > 0 ? orientation : defaultValue;
    }

    public enum AudioSource { Default = 0, Mic = 1 }
    public enum OutputFormat { Default = 0, ThreeGpp = 1, Mpeg4 = 2, AmrNb = 3 }
    public enum AudioEncoder { Default = 0, AmrNb = 1, Aac = 3 }

    public class MediaRecorder : Java.Lang.Object
    {
        const int SampleRate = 8000;
        string outputFile;
        bool prepared;
        Stopwatch recording;

        /// <summary>
        /// Source, format and encoder are ignored; Stop always writes a WAV, unlike Android, which
        /// records in the chosen format.
        /// </summary>
        public void SetAudioSource(AudioSource source) { }
        public void SetOutputFormat(OutputFormat format) { }
        public void SetAudioEncoder(AudioEncoder encoder) { }
        public void SetOutputFile(string path) { outputFile = path; }

        public void Prepare()
        {
            if (outputFile == null) throw new Java.Lang.IllegalStateException("No output file specified");
            File.WriteAllBytes(outputFile, new byte[0]);
            prepared = true;
        }

        public void Start()
        {
            if (!prepared || recording != null) throw new Java.Lang.IllegalStateException("start called in an invalid state");
            recording = Stopwatch.StartNew();
        }

        public void Stop()
        {
            if (recording == null) throw new Java.Lang.IllegalStateException("stop called in an invalid state");
            // Clamped to 0.5–600 s: a 2.3 s recording gives 18400 samples at 8 kHz.
            var seconds = Math.Min(Math.Max(recording.Elapsed.TotalSeconds, 0.5), 600);
            recording = null;
            prepared = false;
            WriteWav(outputFile, (int)(seconds * SampleRate));
        }

        public void Reset() { recording = null; prepared = false; outputFile = null; }
        public void Release() => Reset();

        /// <summary>16-bit mono PCM at 8 kHz: a quiet 440 Hz tone.</summary>
        static void WriteWav(string path, int samples)
        {
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + samples * 2); w.Write("WAVE".ToCharArray());
                w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
                w.Write(SampleRate); w.Write(SampleRate * 2); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(samples * 2);
                for (int i = 0; i < samples; i++) w.Write((short)(1000 * Math.Sin(2 * Math.PI * 440 * i / SampleRate)));
            }
        }
    }

    public class MediaPlayer : Java.Lang.Object
    {
        string source;
        public bool IsPlaying { get; private set; }

        public void SetDataSource(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException(path);
            source = path;
        }

        public void Prepare() { if (source == null) throw new Java.Lang.IllegalStateException("no data source"); }
        /// <summary>
        /// Prints instead of playing; IsPlaying stays true until Stop or Reset, while Android
        /// clears it when playback ends.
        /// </summary>
        public void Start() { AndroidHost.Print("play", source); IsPlaying = true; }
        public void Stop() => IsPlaying = false;
        public void Reset() { IsPlaying = false; source = null; }
        public void Release() => Reset();
    }
}
