/*
 * Records microphone audio to a 3GPP file named after the caller's name and plays back the latest
 * file. One MediaRecorder is reused, and each playback gets a new MediaPlayer. Starting a
 * recording first stops any playback and any recording in progress. ResetRecording releases both
 * native objects, so the next start builds a new recorder.
 */
using System.IO;
using Android.Media;
using CareWorker.Interfaces;

namespace CareWorker.Droid.Dependencies
{
    /// <summary>
    /// Records the voice confirmation to "&lt;name&gt;.3gpp" in the app's files folder (where
    /// FileStore.Get_VoiceFileStream uploads it from) and plays the last recording.
    /// </summary>
    public class AudioRecorder : IAudioRecorder
    {
        MediaRecorder recorder;
        MediaPlayer player;
        /// <summary>
        /// Kept after stopping so PlayRecording plays what was just recorded; only ResetRecording
        /// clears it.
        /// </summary>
        string lastFile;
        /// <summary>
        /// Guards StopRecording, since stopping a MediaRecorder that isn't recording throws.
        /// </summary>
        bool recording;

        static string PathFor(string fileName) => Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, fileName + ".3gpp");

        public void StartRecording(string fileName)
        {
            StopPlayer();
            if (recording) StopRecording(fileName);
            lastFile = PathFor(fileName);
            recorder = recorder ?? new MediaRecorder();
            // MediaRecorder needs source, format, encoder and output set in this order before
            // Prepare and Start; Reset returns a reused recorder to the state where that order can
            // begin.
            recorder.Reset();
            recorder.SetAudioSource(AudioSource.Mic);
            recorder.SetOutputFormat(OutputFormat.ThreeGpp);
            recorder.SetAudioEncoder(AudioEncoder.AmrNb);
            recorder.SetOutputFile(lastFile);
            recorder.Prepare();
            recorder.Start();
            recording = true;
        }

        /// <summary>Does nothing when no recording runs (the page stops more than once).</summary>
        public void StopRecording(string fileName)
        {
            if (!recording) return;
            recording = false;
            recorder.Stop();
            recorder.Reset();
        }

        public void PlayRecording()
        {
            StopPlayer();
            player = new MediaPlayer();
            // With no recording made by this instance, it plays "CgVoice.3gpp" from the files
            // folder.
            player.SetDataSource(lastFile ?? PathFor("CgVoice"));
            player.Prepare();
            player.Start();
        }

        public void ResetRecording()
        {
            StopRecording(null);
            StopPlayer();
            recorder?.Release();
            recorder = null;
            lastFile = null;
        }

        void StopPlayer()
        {
            if (player == null) return;
            if (player.IsPlaying) player.Stop();
            player.Release();
            player = null;
        }
    }
}
