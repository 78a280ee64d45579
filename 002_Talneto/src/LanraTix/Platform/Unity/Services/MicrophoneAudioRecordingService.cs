/*
 * Records the default microphone and turns the recording into a WAV file for the active project.
 * TryStartRecording opens a clip and stores the result as ActiveRecording. StopRecording reads how
 * far the microphone got, ends it and writes only that part of the clip. UploadRecordingToTimeline
 * then sends the file. Only one recording runs at a time.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Services
{
    /// <summary>
    /// Records the default microphone into a clip and, when stopped, writes what was recorded to a
    /// 16-bit PCM WAV file that can be posted to the project's timeline.
    /// </summary>
    public class MicrophoneAudioRecordingService : IMicrophoneAudioRecordingService
    {
        /// <summary>
        /// The clip is opened without looping and holds at most ten minutes at 44100 Hz.
        /// </summary>
        private const int k_maxSeconds = 600;
        private const int k_sampleRate = 44100;

        private readonly ILanraTixCloudService m_cloudService;
        private AudioClip m_clip;

        public MicrophoneAudioRecordingService(ILanraTixCloudService cloudService)
        {
            m_cloudService = cloudService;
        }

        public IRecordingResult ActiveRecording { get; private set; }

        public bool IsRecording => ActiveRecording != null && !ActiveRecording.Completed;

        public Task<IRecordingResult> TryStartRecording()
        {
            // The path is built before the checks, so a failed result still carries a file name,
            // though no file is ever written for it.
            IRecordingResult result = new RecordingResult
            {
                Filepath = Path.Combine(UnityEngine.Application.temporaryCachePath, $"recording_{DateTime.Now:yyyyMMdd_HHmmss}.wav")
            };

            if (IsRecording || UnityEngine.Microphone.devices.Length == 0)
            {
                result.Failed = true;
                return Task.FromResult(result);
            }

            m_clip = UnityEngine.Microphone.Start(null, false, k_maxSeconds, k_sampleRate);
            result.Failed = m_clip == null;
            // ActiveRecording only holds a result that really started, so IsRecording stays false
            // after a failed start.
            ActiveRecording = result.Failed ? null : result;
            return Task.FromResult(result);
        }

        public bool StopRecording(out IRecordingResult result)
        {
            // When nothing is recording, the last result is still handed back with false. That
            // result is either a completed one or null if none started.
            result = ActiveRecording;
            if (!IsRecording)
            {
                return false;
            }

            // The position counts frames per channel and is read before End. Multiplying by
            // channels gives the interleaved sample count, so 2 s of mono at 44100 Hz gives 88200
            // of the clip's 26460000 slots.
            var sampleCount = UnityEngine.Microphone.GetPosition(null) * m_clip.channels;
            UnityEngine.Microphone.End(null);
            var samples = new float[m_clip.samples * m_clip.channels];
            m_clip.GetData(samples, 0);
            WriteWav(result.Filepath, samples, Mathf.Clamp(sampleCount, 0, samples.Length), m_clip.channels, m_clip.frequency);
            result.Completed = true;
            return true;
        }

        public async Task<PostModel> UploadRecordingToTimeline(IRecordingResult result, string description = "")
        {
            var project = m_cloudService.Projects.ActiveProject;
            if (project == null || result == null || !result.Completed || !File.Exists(result.Filepath))
            {
                return null;
            }

            var data = await File.ReadAllBytesAsync(result.Filepath);
            return await project.PostFileWithMessage(Path.GetFileName(result.Filepath), description, "audio/wav", data);
        }

        private static void WriteWav(string path, float[] samples, int count, int channels, int frequency)
        {
            using var writer = new BinaryWriter(File.Create(path));
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size is the 36 header bytes after this field plus two bytes per sample, so
            // 1 s of mono at 44100 Hz gives 88200 data bytes and 88236 here.
            writer.Write(36 + count * 2);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)channels);
            writer.Write(frequency);
            writer.Write(frequency * channels * 2);
            writer.Write((short)(channels * 2));
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(count * 2);
            for (int i = 0; i < count; i++)
            {
                // Samples are clamped to -1..1 and scaled by 32767, so 0.5 becomes 16383 after
                // truncation.
                writer.Write((short)(Mathf.Clamp(samples[i], -1f, 1f) * short.MaxValue));
            }
        }

        private class RecordingResult : IRecordingResult
        {
            public bool Failed { get; set; }
            public bool Completed { get; set; }
            public string Filepath { get; set; }
        }
    }
}
