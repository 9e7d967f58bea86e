/*
 * Coordinates storage of a recording session across several stores. The record repository holds
 * metadata, the data repository holds frame data, the component repository holds components such
 * as markers, and files go in a folder keyed by student id and record id. A new session gets a
 * record, an impact marker, stored data, a copy of its data file in the app msx folder, its video
 * and the device's sensel stats. Every save then stores the components and refreshes the record.
 * Get rebuilds a session from the same stores, and SaveCSV exports masks, markers and frame values
 * to a CSV file.
 */
namespace Golf.Repo.Sessions
{
  using BrisaVo.App;
  using BrisaVo.App.Extensions;
  using BrisaVo.App.Masks;
  using BrisaVo.App.Sessions;
  using BrisaVo.App.Tools;
  using Core;
  using Markers;
  using Model;
  using Model.Configs;
  using Model.Io;
  using Model.Sessions;
  using SenselCounters;
  using BrisaVo.App.Logs;
  using System;
  using System.IO;
  using System.Linq;
  using System.Text;

  internal class SessionRepository : ISessionRepository
  {
    private readonly SessionRecordFactory     _recordFactory;
    private readonly SessionRecordRepository  _recordRepository;
    private readonly ISessionDataRepository   _dataRepository;
    private readonly SessionComponentRepository _componentRepository;

    private readonly ISenselCountRepository   _senselCountRepository;
    private readonly IFolder                  _folder;

    private const string VIDEO_FILE_NAME = "camera_1.mp4";

    public SessionRepository(
      SessionRecordFactory      recordFactory,
      SessionRecordRepository   recordRepository,
      ISessionDataRepository    dataRepository,
      SessionComponentRepository componentRepository,
      ISenselCountRepository    senselCountRepository,
      IFolder                   folder)
    {
      _recordFactory            = recordFactory;
      _recordRepository         = recordRepository;
      _dataRepository           = dataRepository;
      _componentRepository      = componentRepository;

      _senselCountRepository    = senselCountRepository;
      _folder                   = folder;
    }



    /// <summary>
    /// SaveNew must run first because it gives session.Id its value, which the component save and
    /// UpdateRecord both rely on.
    /// </summary>
    public void Save(ISession session, string studentId)
    {
      if (session.Id.IsEmpty())
      {
        SaveNew(session, studentId);
      }
      _componentRepository.Save(new SessionComponents(session));
      UpdateRecord(session);
    }



    /// <summary>
    /// Performs the same steps as Save.
    /// </summary>
    public void SaveCalibrationSession(ISession session, string studentId)
    {
   
      if (session.Id.IsEmpty())
      {
        SaveNew(session, studentId);
      }
      _componentRepository.Save(new SessionComponents(session));
      UpdateRecord(session);
    }


    /// <summary>
    /// Data is rewritten only when the session has frames and their count differs from the
    /// record's. For example, a record with 0 frames and a session with 500 takes its start time
    /// from frame 0 and its end time from frame 499. The record is saved in every case, which also
    /// refreshes ChangeTime.
    /// </summary>
    private void UpdateRecord(ISession session)
    {
      var record = _recordRepository.Get(session.Id);
      if (session.FramesCount > 0 && record.FramesCount != session.FramesCount)
      {
        record.StartTimeRecording = session.GetFrame(0).TimeStamp;
        record.EndTimeRecording = session.GetFrame(session.FramesCount - 1).TimeStamp;
        record.FramesCount = session.FramesCount;
        SaveData(session, record);
      }

      _recordRepository.Save(record);
    }

    /// <summary>
    /// Returns early when the session already has an id, so a session is never recorded twice.
    /// </summary>
    private void SaveNew(
      ISession  session, 
      string    studentId)
    {
      if (session.Id.IsNotEmpty())
      {
        return;
      }

      // The record is saved first to obtain its id. SaveData then copies that id into the session.
      // FileCopy, SaveVideo and SaveCounters build the session folder from record.Id. The marker
      // added by MarkImpact is persisted later, when Save stores the components.
      var record = _recordFactory.Create(session, studentId);
      _recordRepository.Save(record);
      Di.Get<ILogger>().Debug("Mark Impact");
      MarkImpact(session);
      SaveData(session, record);
      FileCopy(session, record);
      SaveVideo(session, record);
      SaveCounters(session, record);
    }

    private void SaveCounters(
      ISession        session,
      SessionRecord   record)
    {
      // No device, or a device without info or serial number, gets no stats copy.
      var serialNumber = session.Device?.GetDeviceInfo()?.SerialNumber;
      if (serialNumber.IsEmpty())
      {
        return;
      }
      // Copies the device's stats file into the session folder when that file exists.
      _senselCountRepository.CopyStatsTo(serialNumber, GetFolder(record));
    }



    /// <summary>
    /// Scans the frames in order and marks only the first one whose value at (4, 16) is positive.
    /// No marker is added when no label is named "Impact".
    /// </summary>
    public void MarkImpact(ISession session)
    {
      var logger = Di.Get<ILogger>();
          logger.Debug("Inside Mark Impact");
      for (int i = 0; i < session.FramesCount; i++)
      {
        //if impact sensor is 1 for the first time
        if (session.GetFrame(i).Get(4, 16) > 0)
        {
              logger.Debug("trigger Mark Impact frame = " + i.ToString());
          var impactLabel = Di
            .Get<IMarkerLabelRepository>()
            .Get()
            .FirstOrDefault(x => x.Name == "Impact");
          if (impactLabel == null)
          {
            return;
          }
          //set marker
          var time = session.GetFrameInfo(i).TimeStamp;
          // Seconds are measured from frame 0. For example, a frame stamped 2.4 s after frame 0
          // gets TimeInSeconds 2.4.
          var timeInSeconds = time.Subtract(session.GetFrameInfo(0).TimeStamp).TotalSeconds;
          var marker = new Marker(IdGenerator.NextId())
          {
            FrameNo = i,
            Time = time,
            TimeInSeconds = timeInSeconds,
            Label = impactLabel
          };
          session.Markers.Add(marker);
          break;
        }
      }
    }

    private void SaveData(
      ISession        session,
      SessionRecord   record)
    {
      // This is where a new session receives its id.
      session.Id = record.Id;
      // When raw data exists, it takes the processed data's selections and is the data that gets
      // stored. Otherwise the processed data is stored.
      session.DataRaw?.Selections.ReplaceBy(session.Data.Selections);
      var data = session.DataRaw ?? session.Data;
      _dataRepository.Save(data, record);
    }

    private void FileCopy(ISession session, SessionRecord record)
    {
      var fname = record.GetFileName();

      var folder = GetFolder(record);

      var fromFile = Path.Combine (folder, fname);

      // The msx folder under the app folder is created on first use.
      var folderApp = _folder.GetApp() + "\\msx";
      if (!Directory.Exists(folderApp))
        Directory.CreateDirectory(folderApp);

      // Takes characters 6 to 9 of the device file name, none without a device or its file name;
      // this throws if the name is shorter than 10.
      String sNum = session.Device?.FileName?.Substring(6, 4);
   
      // The target name joins student name, device digits, record name, start time with ':' and
      // '/' replaced by '_', and the data file name. File.Copy without overwrite throws if that
      // target already exists.
      var toFile = Path.Combine(folderApp, "session_" + record.Student.FullName + "_" + sNum + "_" +record.Name
                                + "___" + record.StartTimeRecording.ToString().Replace(':', '_').Replace('/', '_')+ "__" + fname);

      File.Copy(fromFile, toFile);

    }


    /// <summary>
    /// Products 14, 15 and 18 export columns 10 to 15 with the logo on label index 3. All other
    /// products export columns 12 to 15 with the logo on index 2. Rows 0 to 15 are exported in both
    /// cases.
    /// </summary>
    public void SaveCSV(ISession session)
    {
      int productID = session.Device.GetDeviceInfo().ProductId;
      if ((productID == 14) ||
          (productID == 15) ||
          (productID == 18))
        SaveCSVBase(session, 10, 15, 0, 15, 3);
      else
        SaveCSVBase(session, 12, 15, 0, 15, 2);

    }
    /// <summary>
    /// Rebuilds the session store, then writes one CSV that replaces any file with the same name.
    /// The file holds a header of record details, the two masks side by side when both exist, one
    /// line per marker, and for each frame a summary line followed by one line per column. strLogo
    /// has six labels, so X_max - X_min must stay below 6.
    /// </summary>
    public void SaveCSVBase(ISession session, int X_min, int X_max, int Y_min, int Y_max, int nStrLogo)
    {

      Di.Get<SessionStoreRebuilder>().Rebuild(session);

      var record = _recordRepository.Get(session.Id);

      var folderApp= _folder.GetApp() + "\\csv";
      if (!Directory.Exists(folderApp))
        Directory.CreateDirectory(folderApp);

      string sClub = record.Club;


      var fname = "session_" + record.Student.FullName + "_" + sClub + "_" + record.Name
                                + "___" + record.StartTimeRecording.ToString().Replace(':', '_').Replace('/', '_')  + ".csv";

      var toFile = Path.Combine(folderApp, fname);

      using var sw = File.CreateText(toFile);

      var strData = "";
      int isImpact = 0;
      int nImpactFlag = 0;

      var strLogo = new string[6] { "1", "2", "3", "4", "5", "6" };
      // For example, nStrLogo 3 changes the fourth label to "4(logo)".
      strLogo[nStrLogo] = strLogo[nStrLogo] + "(logo)";

      strData = record.StartTimeRecording.ToString() + "," + record.Name + "," + record.Club + "," +     record.Comment + "," + record.Student.FullName;
      sw.WriteLine(strData);

      DrawnMask mask1 = session.Masks.GetByName("c_m_1");
      DrawnMask mask2 = session.Masks.GetByName("c_m_2");

      if (mask1 != null && mask2 != null)
      {
        // Each row i lists 0 or 1 for x from X_min to X_max, first for mask 1 and then for mask 2,
        // with an empty cell between the two.
        for (var i = Y_min; i <= Y_max; i++)
        {
          var strData1 = " ";
          var strData2 = " ";


          for (var j = X_min; j <= X_max; j++)
          {
            if (mask1.Get(j, i)) strData1 = strData1 + "1" + ",";
            else
              strData1 = strData1 + "0" + ",";

            if (mask2.Get(j, i)) strData2 = strData2 + "1" + ",";
            else
              strData2 = strData2 + "0" + ",";

          }
          strData = strData1 + "," + strData2;
          sw.WriteLine(strData);
        }
      }


      for (var markerIndex = 0; markerIndex < session.Markers.Count; markerIndex++)
      {
        var marker = session.Markers[markerIndex];
        strData = marker.Label.Name + "," + marker.FrameNo.ToString() + "," + marker.Time.ToString() + "," + marker.TimeInSeconds.ToString();
        sw.WriteLine(strData);


      }


      strData = "";
      for (var i = 0; i < session.FramesCount; i++)
      {
        var frame = session.GetFrame(i);
        isImpact = 0;

        // nImpactFlag ensures that only the first frame with a positive (4, 16) value is flagged,
        // which is the same frame MarkImpact picks.
        if ((frame.Get(4, 16)>0)&&(nImpactFlag==0))
        {
          isImpact = 1;
          nImpactFlag = 1;
        }
        strData = strData + "Frame = " + i.ToString() + ",";
        // The milliseconds are written separately because the default timestamp text leaves them
        // out.
        strData = strData + " Timestamp = " + frame.TimeStamp.ToString() + "," + frame.TimeStamp.Millisecond.ToString();
        strData = strData + " , , , impact, " + isImpact.ToString() + ",";
        sw.WriteLine(strData);
        strData = "";
        for (var x = X_min; x <= X_max; x++)
        {

          strData = strData + (strLogo[x- X_min] + ",");

          for (var y = Y_min; y <= Y_max; y++)
          {
            // Each line covers one column x: its label, then the frame values for y from Y_min to
            // Y_max, each divided by frame.Scale.
            var scaledValue = frame.Get(x, y)/frame.Scale;
            strData = strData + scaledValue.ToString() + ",";
          }
          sw.WriteLine(strData);
          strData = "";
        }

      }

      sw.Close();

    }

    private void SaveStrToFile(FileStream stream, string str)
    {
      var data = new UTF8Encoding(true).GetBytes(str);
      stream.Write(data, 0, data.Length);
    }

    /// <summary>
    /// The video is moved only when it exists and is not already under the session folder, and the
    /// session then points at the new camera_1.mp4 path. File.Move throws if that target already
    /// exists.
    /// </summary>
    private void SaveVideo(
      ISession          session,
      SessionRecord     record)
    {
      var pathToVideo = session.PathToVideo;
      var folder = GetFolder(record);
      
      Console.WriteLine(File.Exists(pathToVideo) && !pathToVideo.StartsWith(folder));
      if (File.Exists(pathToVideo) && !pathToVideo.StartsWith(folder))
      {
        session.PathToVideo = folder + @"\" + VIDEO_FILE_NAME;
        File.Move(pathToVideo, session.PathToVideo);
      }
    }

    public void Save(SessionRecord record)
    {
      _recordRepository.Save(record);
    }

    public SessionRecord GetRecord(string id)
    {
      return _recordRepository.Get(id);
    }

    public System.Collections.Generic.IList<SessionRecord> Load(Func<SessionRecord, bool> predicate)
    {
      return _recordRepository.Load(predicate);
    }

    /// <summary>
    /// The record is read before deletion, since the data repository is addressed through it and it
    /// no longer exists in the record store afterwards.
    /// </summary>
    public void Delete(string id)
    {
      var record = _recordRepository.Get(id);
      _recordRepository.Delete(id);
      _componentRepository.Delete(id);
      _dataRepository.Delete(record);
    }

    /// <summary>
    /// Restores the markers and the video timing settings from the components and the record.
    /// ProductId comes from the record's DeviceTypeName through DeviceMap.
    /// </summary>
    public ISession Get(string id)
    {
      var record = _recordRepository.Get(id);
      var data = _dataRepository.Get(record);
      var components = _componentRepository.Get(id);
      var  session = new Model.Sessions.Session(data)
      {
        Id                    = id,
        Markers               = components.Markers,
                
        ShiftVideoTime        = record.ShiftVideoTime,
        UseCalibrationForPutter     = record.UseCalibrationForPutter,
        UserShiftVideoTime    = record.UserShiftVideoTime
      };

      session.Device.GetDeviceInfo().ProductId = Convert.ToInt32(DeviceMap.ParseByName(record.DeviceTypeName).Code);


      // The video path is set only when camera_1.mp4 exists in the session folder.
      var pathToVideo = GetFolder(record) + @"\" + VIDEO_FILE_NAME;
      if (File.Exists(pathToVideo))
        session.PathToVideo = pathToVideo;
      return session;
    }

    public bool CheckFileExists (string id)
    {
      var record = _recordRepository.Get(id);
      return _dataRepository.CheckDataFileExists( record);
    }

    /// <summary>
    /// The folder is keyed by the record's student id and its own id, so record.Id must already be
    /// set.
    /// </summary>
    private string GetFolder(SessionRecord record)
    {
      return _folder.GetSessionFolder(record.Student.Id, record.Id);
    }
  }
}
