/*
 * Collects processor and disk drive properties through WMI queries into one flat dictionary and
 * caches it on the instance. The first processor supplies the PROCESSOR_* keys, and each disk
 * drive supplies DRIVEn_* keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using BrisaVo.App.Logs;

namespace Golf.Upload.Tools
{
	public class MachineInfo : IMachineInfo
	{
		private readonly ILogger _logger;
		private IDictionary<string, string> _info;

		public MachineInfo(ILogger logger)
		{
			_logger = logger;
		}

		public IDictionary<string, string> Get()
		{
			// Recomputed when nothing is cached or the cached result is empty, as when both
			// queries failed, so a later call tries again.
			if (_info == null || !_info.Any())
			{
				var result = new Dictionary<string, string>();

				FetchProcessor(result);
				FetchDiskDrives(result);

				_info = result;
			}

			return _info;
		}

		private void FetchProcessor(IDictionary<string, string> res)
		{
			try
			{
				var searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_Processor");

				foreach (ManagementObject queryObj in searcher.Get().Cast<ManagementObject>().Take(1))
				{
					res.Add("PROCESSOR_ARCHITECTURE", Get(queryObj, "Architecture"));
					res.Add("PROCESSOR_CAPTION", Get(queryObj, "Caption"));
					res.Add("PROCESSOR_FAMILY", Get(queryObj, "Family"));
					res.Add("PROCESSOR_ID", Get(queryObj, "ProcessorId"));
				}
			}
			catch (ManagementException e)
			{
				// Logged and swallowed, so a failing processor query still lets the disk query
				// run.
				_logger.Error(e);
			}
		}

		/// <summary>
		/// Returns null when the property holds null, and an empty string when reading it throws,
		/// such as for a name the object lacks.
		/// </summary>
		private string Get(ManagementBaseObject management, string name)
		{
			try
			{
				return management[name]?.ToString();
			}
			catch (Exception)
			{
				return "";
			}
		}

		private void FetchDiskDrives(IDictionary<string, string> res)
		{
			try
			{
				var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
				int count = 0;

				foreach (ManagementObject disk in searcher.Get())
				{
					// The pre-increment numbers drives from 1, giving DRIVE1_MODEL, DRIVE2_MODEL
					// and so on.
					var prefix = "DRIVE" + ++count + "_";
					res.Add(prefix + "MODEL", Get(disk, "Model"));
					res.Add(prefix + "INTERFACE_TYPE", Get(disk, "InterfaceType"));
					res.Add(prefix + "CAPTION", Get(disk, "Caption"));
					res.Add(prefix + "SERIAL_NUMBER", Get(disk, "SerialNumber"));
				}
			}
			catch (ManagementException e)
			{
				_logger.Error(e);
			}
		}
	}
}
