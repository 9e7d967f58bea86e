/*
 * Reads and writes upload settings in ISettingsStorage under fixed keys, with defaults of a 3600 s
 * ready time, not paused and a built-in server address. It builds each endpoint URL from the
 * stored base address.
 */
using Golf.Repo.Settings;

namespace Golf.Upload.Configs
{
	public class UploadConfig
	{
		private const string PREFIX = "UPLOAD_";

		private const string PAUSE_TAG = "UPLOAD_IS_PAUSED";
		private const string READY_TIME_TAG = PREFIX + "READY_TIME";
		private const string SERVER_URL_TAG = PREFIX + "SERVER_URL";

		private readonly ISettingsStorage _storage;
		/// <summary>
		/// Fixed at 10 seconds and not kept in storage.
		/// </summary>
		public int WaitTimeBetweenChecksSec { get; } = 10;

		public UploadConfig(ISettingsStorage storage)
		{
			_storage = storage;
		}

		public string AuthenticateUrl => ServerUrl + "api/Auth/Authenticate";

		public string UploadSessionUrl => ServerUrl + "api/UploadSession/Upload";

		public string ServerVersionUrl => ServerUrl + "api/version";


		public int SessionReadyTimeSec
		{
			get => _storage.Get(READY_TIME_TAG, 3600);
			set => _storage.Set(READY_TIME_TAG, value);
		}

		public bool IsPaused
		{
			get => _storage.Get(PAUSE_TAG, false);
			set => _storage.Set(PAUSE_TAG, value);
		}

		/// <summary>
		/// The setter adds a missing trailing slash. A base ending in "/app" is stored as "/app/",
		/// so the endpoints join to "/app/api/version" rather than "/appapi/version"; the getter
		/// returns the stored text unchanged.
		/// </summary>
		public string ServerUrl
		{
			get => _storage.Get(SERVER_URL_TAG, "http://upload-server.example/");
			set
			{
				var url = value;
				if (!url.EndsWith("/"))
					url = url + "/";
				_storage.Set(SERVER_URL_TAG, url);
			}
		}
	}
}
