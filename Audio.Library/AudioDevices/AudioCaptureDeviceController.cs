/*
 * Watches one active capture endpoint, chosen by a stored index, and reports loudness peaks
 * through OnPeakDetected. The constructor fills the device list. StartRecording opens a WASAPI
 * capture, and each delivered buffer triggers a read of the endpoint's peak meter. StopRecording
 * or SetCurrentDeviceByIndex releases the capture, so the next start reads the settings again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using Golf.Repo.Settings;
using BrisaVo.App;
using BrisaVo.App.Logs;
 
namespace Audio.Library.AudioDevices
{
    public class AudioCaptureDeviceController
    {
        /// <summary>
        /// Static, so every instance shares one capture, and StartRecording on any instance skips
        /// Capture while it is set.
        /// </summary>
        private static WasapiCapture _capture;
        private bool _is_recording;
        private ISettingsStorage _storage;

        public Action<DateTime> OnPeakDetected { get; set; }
        public MMDevice CurrentDevice { get; set; }
        public List<MMDevice> CaptureDeviceList { get; private set; }
        private DateTime _previous_time;
        private readonly ILogger _logger;

        private double _peak_threshold;

        public AudioCaptureDeviceController()
        {
            _storage = Di.Get<ISettingsStorage>();
            _logger = Di.Get<ILogger>();
            Refresh();
        }

        public void Refresh()
        {
            var enumerator = new MMDeviceEnumerator();
            // The list is replaced as a whole, so an index taken before a refresh may now point at
            // a different device.
            CaptureDeviceList = enumerator
                .EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active)
                .ToList();
        }

        private void Capture()
        {
            int microphone_index = _storage.Get("MICROPHONE_INDEX", 0);
            // The stored value is in tenths and capped at 1: 5 gives 0.5, the default 10 gives
            // 1.0, and 15 is clipped to 1.0.
            _peak_threshold = _storage.Get("MICROPHONE_PEAK_THRESHOLD", 10) / 10.0;
            if (_peak_threshold > 1) { _peak_threshold = 1; }

            // An index past the end falls back to the first device, so a stored 3 with two devices
            // selects index 0.
            if (microphone_index > CaptureDeviceList.Count - 1)
            {
                microphone_index = 0;
            }
            CurrentDevice = CaptureDeviceList[microphone_index];
            _capture = new WasapiCapture(CurrentDevice);

            var bits = CurrentDevice.AudioClient.MixFormat.BitsPerSample;
            var sampleRate = CurrentDevice.AudioClient.MixFormat.SampleRate;
            var channels = CurrentDevice.AudioClient.MixFormat.Channels;
            _capture.WaveFormat = new WaveFormat(sampleRate, bits, channels);
            _capture.StartRecording();
            _capture.DataAvailable += CaptureOnDataAvailable;
        }

        public void StartRecording()
        {
            if (CaptureDeviceList.Count == 0) return;
            // Capture runs once and reads the stored device index and threshold, so later changes
            // apply only after StopRecording or SetCurrentDeviceByIndex clears the capture.
            if (_capture == null)
            {
                Capture();
            }
            _is_recording = true;
        }

        public void PeakDetectedHandler(Action<DateTime> onPeakDetectedAction)
        {
            OnPeakDetected = onPeakDetectedAction;
        }

        public void StopRecording()
        {
            _capture?.StopRecording();
            _capture?.Dispose();
            _capture = null;
            _is_recording = false;
        }

        #region Privates
        private void CaptureOnDataAvailable(object sender, WaveInEventArgs waveInEventArgs)
        {
            if (_is_recording)
            {
                DetectPeak();
            }
        }

        private void DetectPeak()
        {
            // The level comes from the endpoint meter, not from the buffer, so each buffer only
            // acts as a timing tick.
            var peakValue = CurrentDevice.AudioMeterInformation.MasterPeakValue;
            var currentTime = DateTime.Now;
            // _previous_time starts at DateTime's default value, so the first peak always passes
            // the gap check. After that, peaks within 200 ms of the last reported one are dropped.
            TimeSpan elapsed = currentTime - _previous_time;
            if (peakValue >= _peak_threshold && elapsed.TotalMilliseconds >= 200)
            {
                OnPeakDetected?.Invoke(DateTime.Now);
                _previous_time = currentTime;
                _logger.Log("DetectPeak: " + peakValue);
            }
        }

        public int GetCurrentDeviceIndex()
        {
            for (int i = 0; i < CaptureDeviceList.Count; i++)
            {
                if (CaptureDeviceList[i].ID == CurrentDevice?.ID)
                {
                    return i;
                }
            }
            // Zero is also returned when there is no current device or it is no longer in the list.
            return 0;
        }

        public int SetCurrentDeviceByIndex(int index)
        {
            // Releasing the capture makes the next StartRecording build one on the new device, and
            // _is_recording is left as it was.
            if (_capture != null)
            {
                _capture.StopRecording();
                _capture.Dispose();
                _capture = null;
            }
            if (index >= 0 && index < CaptureDeviceList.Count)
            {
                CurrentDevice = CaptureDeviceList[index];
                return index;
            }

            // An out-of-range index keeps CurrentDevice and returns -1, even though the capture
            // has already been released.
            return -1;
        }
        #endregion
    }
}
