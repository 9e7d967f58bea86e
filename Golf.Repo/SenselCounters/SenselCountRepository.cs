/*
 * Stores sensel counter statistics for each device as a small CSV text file named after the serial
 * number, inside the stats folder that IFolder provides. Save writes one "name,values" line per
 * attribute. Get reads the lines back, groups the cells by their first column and parses the
 * attribute names it knows, using defaults for absent ones. Parse errors in Get and any exception
 * in Save are logged instead of thrown. CopyStatsTo copies the file unchanged into another folder.
 */
namespace Golf.Repo.SenselCounters
{
  using Model;
  using Model.Io;
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.IO;
  using System.Linq;
  using System.Text;
  using BrisaVo.App.Logs;

  internal class SenselCountRepository : ISenselCountRepository
  {
    private readonly ILogger  _logger;
    private readonly IFolder  _folder;

    #region Attributes Names

    private const string DAYS_COUNT_ATTR      = "Days Count";
    private const string LAST_DATE_ATTR       = "Last Date";
    private const string START_DATE_ATTR      = "Start Date";
    private const string FRAME_HEIGHT_ATTR    = "Frame Height";
    private const string FRAME_WIDTH_ATTR     = "Frame Width";
    private const string FRAMES_COUNT_ATTR    = "Frames Count";
    private const string NON_ZERO_COUNT_ATTR  = "NonZeroCounts";
    private const string PSI_ATTR             = "PSI";
    private const string SERIAL_ATTR          = "Serial";

    #endregion

    public SenselCountRepository(ILogger logger, IFolder folder)
    {
      _logger = logger;
      _folder = folder;
    }

    /// <summary>
    /// Returns null when the file is absent or cannot be parsed. An error while reading the file
    /// itself happens outside the try and is not caught here.
    /// </summary>
    public SenselCounterStats Get(string serialNumber)
    {
      var filePath = GetFilePath(serialNumber);
      if (File.Exists(filePath))
      {
        var serializedStats = File.ReadAllLines(filePath);

        try
        {
          return DeSerialize(serializedStats);
        }
        catch
        {
          _logger.Error($"Deserialization Error in file {filePath}");
        }
      }
      return null;
    }

    /// <summary>
    /// Any exception, including a null stats object, is logged with only its message, and the call
    /// returns normally.
    /// </summary>
    public void Save(SenselCounterStats stats)
    {
      try
      {
        var path = GetFilePath(stats.DeviceSn);
        var serializedStats = Serialize(stats);
        File.WriteAllText(path, serializedStats);
      }
      catch(Exception ex)
      {
        _logger.Error(ex.Message);
      }
    }

    public void CopyStatsTo(string serialNumber, string destFolder)
    {
      var filePath = GetFilePath(serialNumber);
      if (File.Exists(filePath))
      {
        var destFile = Path.Combine(destFolder, Path.GetFileName(filePath));
        // Overwrites a file with the same name in destFolder. Nothing happens when the serial has
        // no stats file.
        File.Copy(filePath, destFile, true);
      }
    }

    private SenselCounterStats DeSerialize(string[] serialized)
    {
      var values = new Dictionary<string, string[]>();
      foreach (var row in serialized)
      {
        // RemoveEmptyEntries drops empty cells, so a line such as "PSI," has a single part and is
        // skipped.
        var rowParts = row.Split(new [] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (rowParts.Length >= 2)
        {
          var attributeName = rowParts[0];
          // Add throws on a repeated attribute name, which makes Get log an error and return null.
          values.Add(attributeName, rowParts.Skip(1).ToArray());
        }
      }
      return ParseStats(values);
    }

    private SenselCounterStats ParseStats(Dictionary<string, string[]> values)
    {
      // An absent attribute falls back to zero, an empty serial, DateTime.MinValue or an empty
      // array. An attribute that is present but cannot be parsed throws instead.
      var stats = new SenselCounterStats()
      {
        DaysCount   = values.ContainsKey(DAYS_COUNT_ATTR)   ? ParseInt(values[DAYS_COUNT_ATTR]) : 0,
        DeviceSn    = values.ContainsKey(SERIAL_ATTR)       ? values[SERIAL_ATTR][0] : string.Empty,
        FramesCount = values.ContainsKey(FRAMES_COUNT_ATTR) ? ParseLong(values[FRAMES_COUNT_ATTR]) : 0
      };
      stats.FrameSize = new Size
      {
        Width   = values.ContainsKey(FRAME_WIDTH_ATTR)  ? ParseInt(values[FRAME_WIDTH_ATTR])  : 0,
        Height  = values.ContainsKey(FRAME_HEIGHT_ATTR) ? ParseInt(values[FRAME_HEIGHT_ATTR]) : 0
      };
      stats.LastDate        = values.ContainsKey(LAST_DATE_ATTR)        ? ParseDate(values[LAST_DATE_ATTR])              : DateTime.MinValue;
      stats.StartDate       = values.ContainsKey(START_DATE_ATTR)       ? ParseDate(values[START_DATE_ATTR])             : DateTime.MinValue;
      stats.NonZeroCounts   = values.ContainsKey(NON_ZERO_COUNT_ATTR)   ? ParseLongArray(values[NON_ZERO_COUNT_ATTR])   : new long[0];
      stats.Psi             = values.ContainsKey(PSI_ATTR)              ? ParseLongArray(values[PSI_ATTR])               : new long[0];

      return stats;
    }

    private DateTime ParseDate(string[] date)
    {
      // Only the first cell is used, and it is parsed with the current culture, which is the same
      // culture Serialize uses to format dates.
      return DateTime.Parse(date[0]);
    }

    private int ParseInt(string[] numberInt)
    {
      return int.Parse(numberInt[0]);
    }

    private long ParseLong(string[] numberLong)
    {
      return long.Parse(numberLong[0]);
    }

    /// <summary>
    /// Parses every cell after the name. long.Parse accepts the leading space left by the ", "
    /// separator, so cells "3", " 0", " 7" become [3, 0, 7].
    /// </summary>
    private long[] ParseLongArray(string[] str)
    {
      var array = new long[str.Length];
      for (int i = 0; i < str.Length; i++)
      {
        array[i] = long.Parse(str[i]);
      }
      return array;
    }

    /// <summary>
    /// Writes the lines in a fixed order. Each label must equal one of the attribute constants so
    /// that ParseStats can find it again.
    /// </summary>
    private string Serialize(SenselCounterStats stats)
    {
      var sb = new StringBuilder();
      sb.AppendLine("Serial,"         + stats.DeviceSn);
      // An empty array produces just "PSI,". Get skips that line and reads the attribute back as
      // an empty array.
      sb.AppendLine("PSI,"            + string.Join(", ", stats.Psi));
      sb.AppendLine("NonZeroCounts,"  + string.Join(", ", stats.NonZeroCounts));
      sb.AppendLine("Frames Count,"   + stats.FramesCount);
      sb.AppendLine("Frame Width,"    + stats.FrameSize.Width);
      sb.AppendLine("Frame Height,"   + stats.FrameSize.Height);
      sb.AppendLine("Start Date,"     + stats.StartDate);
      sb.AppendLine("Last Date,"      + stats.LastDate);
      sb.AppendLine("Days Count,"     + stats.DaysCount);
      return sb.ToString();
    }

    private string GetFilePath(string serialNumber)
    {
      // For serial "A1" the file is senselCounters_A1.csv inside the stats folder.
      return Path.Combine(_folder.GetStats(), $"senselCounters_{serialNumber}.csv");
    }
  }
}
