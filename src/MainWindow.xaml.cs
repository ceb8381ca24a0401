/*
 * Drives a four-axis motion controller over a serial port and shows each axis's position, limit
 * and motion state through a StageData object bound as the window's DataContext. A timer keeps
 * calling usb_write, which connects when not connected; once connected the timer runs every 75 ms
 * and asks for a status update from one axis per tick in turn. Replies arrive on the serial
 * receive thread in _serialPort_DataReceived, which reads a six-byte header and any data after it,
 * and parse_apt turns the reported count into micrometres or degrees plus a per-axis zero offset.
 * Buttons zero an axis, store its shown position as a mark and send an absolute move back to a
 * mark, and a firmware update writes a hex text file to the controller in 32-byte blocks. All
 * fields are static and shared between the timer thread, the serial receive thread and the UI
 * thread.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Input;

namespace MesoScopeUI
{
  public partial class MainWindow : Window
  {
    #region Fields

    /// <summary>
    /// Created once in MainWindow_Loaded and reused; usb_connect sets PortName and opens it, and
    /// usb_disconnect or window close closes it.
    /// </summary>
    private static SerialPort _serialPort;
    /// <summary>
    /// Its interval shows the connection state: 1000 ms while disconnected and 75 ms once
    /// usb_connect succeeds.
    /// </summary>
    private static System.Timers.Timer _timer1;
    private static string software_version = "1.2";
    /// <summary>
    /// Channel to poll on the next tick; it cycles 0, 1, 2, 3, which are the RAXIS, XAXIS, YAXIS
    /// and ZAXIS values.
    /// </summary>
    private static byte axis_counter = 0;
    /// <summary>
    /// Filled by the receive handler and then read by parse_apt; both arrays are newly allocated
    /// for every message.
    /// </summary>
    private static byte[] header, ext_data;
    /// <summary>
    /// The whole text of settings.txt, used as the serial port name; it stays null if the file
    /// could not be read.
    /// </summary>
    private static string address;
    /// <summary>
    /// While true, every go-to handler skips sending its move.
    /// </summary>
    private static bool goto_block = false;
    /// <summary>
    /// Indexed by the axis constants; it holds micrometres for X, Y and Z and degrees for R, and is
    /// added to every shown position.
    /// </summary>
    private static double[] zero_offset = new double[4];
    private static StageData _stage_data = new StageData();

    #endregion Fields

    #region Properties

    /// <summary>
    /// Set true only after the connect handshake succeeds; usb_write checks it to choose between
    /// sending and connecting.
    /// </summary>
    public bool IsConnected { get; set; }

    #endregion Properties

    #region Method/USB/Connection

    public MainWindow()
    {
      InitializeComponent();

      // On a touch device the window fills the screen without a border and stays on top of other
      // windows.
      if (HasTouchInput())
      {
        WindowState = WindowState.Maximized;
        WindowStyle = WindowStyle.None;
        Topmost = true;
      }

      // Position, limit, motion and border values written to _stage_data by parse_apt reach the UI
      // through this binding context.
      DataContext = _stage_data;
      Closed += MainWindow_Closed;
      Loaded += MainWindow_Loaded;
    }

    private void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
      IsConnected = false;
      // The port is created without a name here; it is named and opened only in usb_connect.
      _serialPort = new SerialPort();

      //read in settings from file
      try
      {
        using (System.IO.StreamReader sr = new System.IO.StreamReader("settings.txt"))
        {
          address = sr.ReadToEnd();
        }
      }
      catch (Exception)
      {
        // When this fails, address stays null and the timer below still starts, so each tick's
        // connect attempt fails inside usb_connect and is caught there.
        MessageBox.Show("Error with settings file.");
      }
      // The first tick comes one second after load; since nothing is connected yet, that tick's
      // usb_write calls usb_connect.
      _timer1 = new System.Timers.Timer(1000.0);
      _timer1.Elapsed += _timer1_Elapsed;
      _timer1.AutoReset = true;
      _timer1.Enabled = true;
      _timer1.Start();
    }

    // cleanup
    private void MainWindow_Closed(object sender, EventArgs e)
    {
      IsConnected = false;
      // The timer is stopped before the port closes, so no tick writes to a closed port
      // afterwards.
      _timer1.Enabled = false;
      _timer1.Stop();
      _serialPort.Close();
    }

    // usb methods
    private void usb_connect()
    {
      byte[] start = new byte[256];
      try
      {
        _serialPort.PortName = address;
        _serialPort.Open();
        System.Threading.Thread.Sleep(500);
        // The message id is written low byte first (MGMSG_HW_REQ_INFO is 0x0005), the same order
        // parse_apt uses when rebuilding an id from the header.
        byte[] c = { MGMSG_HW_REQ_INFO, 0x00, 0x00, 0x00, 0x11, 0x01 };
        _serialPort.Write(c, 0, 6);
        // Loops until at least 89 reply bytes are waiting, then reads everything waiting into
        // start.
        do { } while (_serialPort.BytesToRead < 89);
        _serialPort.Read(start, 0, _serialPort.BytesToRead);
        // The version is built from bytes 22, 20 and 21 in that order; for example 1, 2 and 3
        // there give "Firmware 1.2.3".
        _stage_data.firmware_version = "Firmware " + start[22].ToString() + "." + start[20].ToString() + "." + start[21].ToString() + "              Software version:" + software_version;
        // The receive handler is attached only after the handshake reply has been read here, so
        // the handler never takes those bytes.
        _serialPort.DataReceived += _serialPort_DataReceived;
        _timer1.Interval = 75.0;
        IsConnected = true;
      }
      catch (Exception)
      {
        // IsConnected stays false, so the next usb_write call tries to connect again.
        _serialPort.Close();
      }
    }

    private void usb_disconnect()
    {
      // Returning to one-second ticks makes the timer retry the connection at that rate.
      _timer1.Interval = 1000.0;
      _serialPort.DataReceived -= _serialPort_DataReceived;
      _stage_data.firmware_version = "Disconnected";
      try
      {
        if (_serialPort.IsOpen)
        {
          _serialPort.Close();
        }
        // Reached only if closing did not throw; otherwise the flag keeps its old value.
        IsConnected = false;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    private bool HasTouchInput()
    {
      foreach (TabletDevice d in Tablet.TabletDevices)
      {
        if (d.Type == TabletDeviceType.Touch)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The timer is disabled while this runs and enabled again at the end, so a slow write cannot
    /// overlap the next tick. At 75 ms per tick and four channels, each axis is asked for its
    /// status about every 300 ms.
    /// </summary>
    private void _timer1_Elapsed(object source, System.Timers.ElapsedEventArgs e)
    {
      _timer1.Enabled = false;
      // Bytes 0 and 1 are MGMSG_MOT_REQ_STATUSUPDATE (0x0480) low byte first, and byte 2 is the
      // channel to report.
      byte[] ask_apt = { 0x80, 0x04, axis_counter, 0x00, 0x11, 0x01 };
      usb_write(ask_apt, 6);
      // The counter advances even when the write turned into a connect attempt, so polling resumes
      // on whichever channel is next.
      axis_counter++;
      if (axis_counter == 4)
      {
        axis_counter = 0;
      }
      _timer1.Enabled = true;
    }

    /// <summary>
    /// When disconnected, the bytes are not sent; a connect attempt is made instead, and the caller
    /// gets no sign of which happened.
    /// </summary>
    private void usb_write(byte[] bytesToSend, int length)
    {

      if (IsConnected)
      {
        try
        {
          _serialPort.Write(bytesToSend, 0, length);
        }
        catch (Exception)
        {
          // A failed write is treated as a lost link: the timer slows to one second and the next
          // write reconnects.
          usb_disconnect();
        }
      }
      else
      {
        usb_connect();
      }
    }

    private void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
      header = new byte[6];

      if (_serialPort.BytesToRead > 5)
      {
        _serialPort.Read(header, 0, 6);
      }

      // Bit 0x80 of header byte 4 marks a message with data after the header, whose length is in
      // bytes 2 and 3, low byte first; for example 0x0E, 0x00 means 14 data bytes.
      if ((header[4] & 0x80) != 0)
      {
        int num = header[2] | header[3] << 8;

        do { } while (_serialPort.BytesToRead < num);
        ext_data = new byte[num];
        _serialPort.Read(ext_data, 0, num);
        parse_apt();
      }
      else
      {
        // A one-byte placeholder keeps ext_data non-null for parse_apt, which returns early on any
        // message id other than a status update.
        ext_data = new byte[1];
        parse_apt();
      }
    }
    #endregion Method/USB/Connection

    #region Method/Parse

    /// <summary>
    /// Handles only MGMSG_MOT_GET_STATUSUPDATE (header bytes 0x81, 0x04) and updates the fields of
    /// the axis whose channel is in data byte 1.
    /// </summary>
    private void parse_apt()
    {
      double tmp;
      int msg = header[0] | header[1] << 8;

      if (msg != MGMSG_MOT_GET_STATUSUPDATE)
      {
        return;
      }
      // Data bytes 6 to 9 form a 32-bit count with byte 6 most significant; since the sum is an
      // int, a high bit in byte 6 gives a negative count. For example 00 00 07 D0 gives 2000.
      tmp = ext_data[9] | ext_data[8] << 8 | ext_data[7] << 16 | ext_data[6] << 24;
      switch (ext_data[1])
      {
        case XAXIS:
          // Counts times nanometres per count, divided by 1000, gives micrometres; 2000 counts
          // give 2000 × 500 / 1000 = 1000 µm, shown as "1000.0µm" when the offset is zero.
          tmp = tmp * X_NM_PER_COUNT / 1000.0 + zero_offset[XAXIS];
          _stage_data.x_quad_pos = tmp.ToString("F1") + "µm";
          // In status byte 13, bit 0x01 sets the clockwise limit flag and bit 0x02 the
          // counter-clockwise one; either of 0x10 or 0x40 marks clockwise motion, and either of
          // 0x20 or 0x80 counter-clockwise motion.
          _stage_data.x_cw_limit = (ext_data[13] & 0x01) > 0;
          _stage_data.x_ccw_limit = (ext_data[13] & 0x02) > 0;
          _stage_data.x_cw_moving = ((ext_data[13] & 0x10 | ext_data[13] & 64) > 0);
          _stage_data.x_ccw_moving = ((ext_data[13] & 0x20 | ext_data[13] & 128) > 0);
          // Bit 0x01 of data byte 11 chooses the colour name written to the axis border property:
          // set gives "LawnGreen", clear gives "Red".
          if ((ext_data[11] & 0x01) > 0)
          {
            _stage_data.x_border = "LawnGreen";
          }
          else
          {
            _stage_data.x_border = "Red";
          }
          break;
        case YAXIS:
          // Same steps as the X case, using the Y scale and offset.
          tmp = tmp * Y_NM_PER_COUNT / 1000.0 + zero_offset[YAXIS];
          _stage_data.y_quad_pos = tmp.ToString("F1") + "µm";
          _stage_data.y_cw_limit = (ext_data[13] & 0x01) > 0;
          _stage_data.y_ccw_limit = (ext_data[13] & 0x02) > 0;
          _stage_data.y_cw_moving = ((ext_data[13] & 0x10 | ext_data[13] & 64) > 0);
          _stage_data.y_ccw_moving = ((ext_data[13] & 0x20 | ext_data[13] & 128) > 0);
          if ((ext_data[11] & 0x01) > 0)
          {
            _stage_data.y_border = "LawnGreen";
          }
          else
          {
            _stage_data.y_border = "Red";
          }
          break;
        case ZAXIS:
          // Z uses 100 nm per count, so 2000 counts give 200.0 µm.
          tmp = tmp * Z_NM_PER_COUNT / 1000.0 + zero_offset[ZAXIS];
          _stage_data.z_quad_pos = tmp.ToString("F1") + "µm";
          _stage_data.z_cw_limit = (ext_data[13] & 0x01) > 0;
          _stage_data.z_ccw_limit = (ext_data[13] & 0x02) > 0;
          _stage_data.z_cw_moving = ((ext_data[13] & 0x10 | ext_data[13] & 64) > 0);
          _stage_data.z_ccw_moving = ((ext_data[13] & 0x20 | ext_data[13] & 128) > 0);
          if ((ext_data[11] & 0x01) > 0)
          {
            _stage_data.z_border = "LawnGreen";
          }
          else
          {
            _stage_data.z_border = "Red";
          }
          break;
        case RAXIS:
          // Millidegrees per count divided by 1000 gives degrees; 10000 counts give 10000 × 0.12 /
          // 1000 = 1.2, shown with four decimals as "1.2000°".
          tmp = tmp * R_MDEG_PER_COUNT / 1000.0 + zero_offset[RAXIS];
          _stage_data.r_quad_pos = tmp.ToString("F4") + "°";
          _stage_data.r_cw_limit = (ext_data[13] & 0x01) > 0;
          _stage_data.r_ccw_limit = (ext_data[13] & 0x02) > 0;
          _stage_data.r_cw_moving = ((ext_data[13] & 0x10 | ext_data[13] & 64) > 0);
          _stage_data.r_ccw_moving = ((ext_data[13] & 0x20 | ext_data[13] & 128) > 0);
          if ((ext_data[11] & 0x01) > 0)
          {
            _stage_data.r_border = "LawnGreen";
          }
          else
          {
            _stage_data.r_border = "Red";
          }
          break;
      }
    }

    #endregion Method/Parse

    #region Method/Misc

    /// <summary>
    /// Turns hex text into a binary image: characters become nibble values, record data is gathered
    /// in file order, pairs of nibbles become bytes, and the result is padded with 0xFF. Address
    /// fields are skipped, so data is placed in the order it appears, not by address.
    /// </summary>
    private byte[] convert_firmware(byte[] data, long numBytes)
    {
      int[] mess = new int[numBytes];
      int num = 0;

      // Each character maps to its hex digit value and ':' maps to 16 as a record marker; any
      // other character leaves its slot at 0, while num still advances so positions stay aligned
      // with the file.
      foreach (byte b in data)
      {
        if (b == 48) mess[num] = 0; //"0"
        if (b == 49) mess[num] = 1; //"1"
        if (b == 50) mess[num] = 2; //"2"
        if (b == 51) mess[num] = 3; //"3"
        if (b == 52) mess[num] = 4; //"4"
        if (b == 53) mess[num] = 5; //"5"
        if (b == 54) mess[num] = 6; //"6"
        if (b == 55) mess[num] = 7; //"7"
        if (b == 56) mess[num] = 8; //"8"
        if (b == 57) mess[num] = 9; //"9"
        if (b == 58) mess[num] = 16; //":"
        if (b == 65) mess[num] = 10; //"A"
        if (b == 66) mess[num] = 11; //"B"
        if (b == 67) mess[num] = 12; //"C"
        if (b == 68) mess[num] = 13; //"D"
        if (b == 69) mess[num] = 14; //"E"
        if (b == 70) mess[num] = 15; //"F"
        num++;
      }

      int[] tmp = new int[numBytes];
      int numData = 0;
      // Scanning starts at character 14, so a ':' among the first 14 characters is never read as a
      // record start.
      for (int i = 14; i < numBytes; i++)
      {
        if (mess[i] == 16)
        {
          i++;
          // The two digits after ':' give the record's data byte count; for example "10" gives 16
          // bytes, meaning 32 digits.
          int byteCount = (mess[i] << 4) | mess[i + 1];
          // Skips the two count digits and four address digits to land on the two record-type
          // digits.
          i += 6;
          // Record type 01 ends the scan, so nothing after it is read.
          if (((mess[i] << 4) | mess[i + 1]) == 01) break;
          // Steps past the type digits to the first data digit, then copies byteCount × 2 data
          // digits into tmp.
          i += 2;
          for (int j = 0; j < (byteCount * 2); j++)
          {
            tmp[numData] = mess[i];
            i++;
            numData++;
          }
          // Steps past the two checksum digits without checking them; the loop's own increment
          // then moves to the next character.
          i += 2;
        }
      }

      num = 0;
      // Joins each pair of digits high nibble first; digits 3 and 15 give 0x3F.
      int[] tmp2 = new int[numData / 2];
      for (int i = 0; i < numData; i += 2)
      {
        tmp2[num] = (tmp[i] << 4) | tmp[i + 1];
        num++;
      }

      // Rounds the size up past a multiple of 256: 300 data bytes give 300 + (256 − 44) = 512. A
      // size already on a multiple still gains a full 256 bytes, so 512 becomes 768.
      byte[] data2 = new byte[numData / 2 + (256 - numData / 2 % 256)];
      for (int i = 0; i < numData / 2; i++) data2[i] = Convert.ToByte(tmp2[i]);

      // Every byte after the data is filled with 0xFF up to the padded length.
      for (int i = numData / 2; i < numData / 2 + (256 - numData / 2 % 256); i++) data2[i] = 0xFF;

      return data2;
    }

    private void clear_focus()
    {
      // Blocks the UI thread for 250 ms, then moves keyboard focus to the next element in tab
      // order.
      System.Threading.Thread.Sleep(250);
      TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
      MoveFocus(tRequest);
    }

    #endregion Method/Misc

    #region Button/Menu


    /// <summary>
    /// This flashes the bank the controller is not using: the bank byte in the first reply selects
    /// the other bank's file. The timer is stopped and the receive handler detached so that replies
    /// can be read directly here; both are restored when the update ends. While disconnected the
    /// click does nothing.
    /// </summary>
    private void btnUpdateFirmware_Click(object sender, RoutedEventArgs e)
    {
      if (!IsConnected)
      {
        return;
      }
      _timer1.Enabled = false;
      _serialPort.DataReceived -= _serialPort_DataReceived;
      byte[] reply = new byte[6];
      // The reply read back into reply gives, in byte 3, the bank checked below.
      byte[] tmp = { 0xA1, 0x00, 0x00, 0x00, 0x11, 0x01 };

      usb_write(tmp, 6);
      do { } while (_serialPort.BytesToRead < 6);
      _serialPort.Read(reply, 0, 6);

      // bankSwitch ends up holding the number of the other bank, which is the bank sent in the
      // final message after the write.
      byte bankSwitch = reply[3];
      byte[] data;
      if (bankSwitch == 0)
      {
        bankSwitch = 0x01;
        data = System.IO.File.ReadAllBytes("71-0019_bank1.hex");
      }
      else
      {
        bankSwitch = 0x00;
        data = System.IO.File.ReadAllBytes("71-0019_bank0.hex");
      }

      byte[] firmware = convert_firmware(data, data.Length);
      byte[] offsetBytes;

      // The same six-byte header is sent again with a new first byte; its reply is read and not
      // checked.
      tmp[0] = 0xA3;
      usb_write(tmp, 6);
      do { } while (_serialPort.BytesToRead < 5);
      _serialPort.Read(reply, 0, 6);
      // Each block message is six header bytes plus 32 data bytes, so 38 of the 40 bytes are sent.
      tmp = new byte[40];
      // The converted image length is always a multiple of 256, so every 32-byte block lies fully
      // inside firmware.
      for (int i = 0; i < firmware.Length; i += 32)
      {

        // Any bytes still waiting are discarded so the reply read after this block's write is this
        // block's reply.
        while (_serialPort.BytesToRead > 0)
        {
          _serialPort.ReadExisting();
        }

        // Only the low two bytes of the offset go into the header; on a little-endian machine
        // offset 0x1020 puts 0x20 in byte 2 and 0x10 in byte 3.
        offsetBytes = System.BitConverter.GetBytes(i);
        tmp[0] = 0xA3;
        tmp[1] = 0x00;
        tmp[2] = offsetBytes[0];
        tmp[3] = offsetBytes[1];
        tmp[4] = 0x21;
        tmp[5] = 0x01;

        for (int j = 0; j < 32; j++) tmp[j + 6] = firmware[j + i];

        usb_write(tmp, 32 + 6);
        // Reads this block's reply header, whose first two bytes form the value checked next.
        _serialPort.Read(reply, 0, 6);
        // A reply other than 0xA5 stops the update, and the bank-switch command below is not sent.
        if ((reply[0] | reply[1] << 8) != 0xA5)
        {
          MessageBox.Show("Problem updating firmware. Please reboot and try again ThorLabs device.");
          _serialPort.DataReceived += _serialPort_DataReceived;
          _timer1.Enabled = true;
          return;
        }
      }

      // Byte 3 carries the bank chosen above; the same message is written twice, 250 ms apart.
      tmp = new byte[] { 0xA0, 0x00, 0x00, bankSwitch, 0x21, 0x01 };
      usb_write(tmp, 6);
      System.Threading.Thread.Sleep(250);
      usb_write(tmp, 6);
      MessageBox.Show("Firmware update complete. Please power cycle MCM6000.");
      _serialPort.DataReceived += _serialPort_DataReceived;
      _timer1.Enabled = true;
    }

    private void btnExit_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Clears the block and makes the sixteen set and go-to buttons usable and visible again.
    /// </summary>
    private void btnAllowGoto_Click(object sender, RoutedEventArgs e)
    {
      goto_block = false;
      btnSetX1.IsEnabled = true;
      btnSetX1.Opacity = 100.0;
      btnGoToX1.IsEnabled = true;
      btnGoToX1.Opacity = 100.0;
      btnSetX2.IsEnabled = true;
      btnSetX2.Opacity = 100.0;
      btnGoToX2.IsEnabled = true;
      btnGoToX2.Opacity = 100.0;
      btnSetY1.IsEnabled = true;
      btnSetY1.Opacity = 100.0;
      btnGoToY1.IsEnabled = true;
      btnGoToY1.Opacity = 100.0;
      btnSetY2.IsEnabled = true;
      btnSetY2.Opacity = 100.0;
      btnGoToY2.IsEnabled = true;
      btnGoToY2.Opacity = 100.0;
      btnSetZ1.IsEnabled = true;
      btnSetZ1.Opacity = 100.0;
      btnGoToZ1.IsEnabled = true;
      btnGoToZ1.Opacity = 100.0;
      btnSetZ2.IsEnabled = true;
      btnSetZ2.Opacity = 100.0;
      btnGoToZ2.IsEnabled = true;
      btnGoToZ2.Opacity = 100.0;
      btnSetR1.IsEnabled = true;
      btnSetR1.Opacity = 100.0;
      btnGoToR1.IsEnabled = true;
      btnGoToR1.Opacity = 100.0;
      btnSetR2.IsEnabled = true;
      btnSetR2.Opacity = 100.0;
      btnGoToR2.IsEnabled = true;
      btnGoToR2.Opacity = 100.0;
    }

    /// <summary>
    /// Along with setting the flag that the go-to handlers check, the sixteen set and go-to buttons
    /// are disabled and made fully transparent.
    /// </summary>
    private void btnBlockGoto_Click(object sender, RoutedEventArgs e)
    {
      goto_block = true;
      btnSetX1.IsEnabled = false;
      btnSetX1.Opacity = 0.0;
      btnGoToX1.IsEnabled = false;
      btnGoToX1.Opacity = 0.0;
      btnSetX2.IsEnabled = false;
      btnSetX2.Opacity = 0.0;
      btnGoToX2.IsEnabled = false;
      btnGoToX2.Opacity = 0.0;
      btnSetY1.IsEnabled = false;
      btnSetY1.Opacity = 0.0;
      btnGoToY1.IsEnabled = false;
      btnGoToY1.Opacity = 0.0;
      btnSetY2.IsEnabled = false;
      btnSetY2.Opacity = 0.0;
      btnGoToY2.IsEnabled = false;
      btnGoToY2.Opacity = 0.0;
      btnSetZ1.IsEnabled = false;
      btnSetZ1.Opacity = 0.0;
      btnGoToZ1.IsEnabled = false;
      btnGoToZ1.Opacity = 0.0;
      btnSetZ2.IsEnabled = false;
      btnSetZ2.Opacity = 0.0;
      btnGoToZ2.IsEnabled = false;
      btnGoToZ2.Opacity = 0.0;
      btnSetR1.IsEnabled = false;
      btnSetR1.Opacity = 0.0;
      btnGoToR1.IsEnabled = false;
      btnGoToR1.Opacity = 0.0;
      btnSetR2.IsEnabled = false;
      btnSetR2.Opacity = 0.0;
      btnGoToR2.IsEnabled = false;
      btnGoToR2.Opacity = 0.0;
    }

    private void btnZeroX_Click(object sender, RoutedEventArgs e)
    {
      // The last two characters, the "µm" suffix, are cut off before parsing. Subtracting the
      // shown value makes the next reading zero: shown 12.5 with offset 0 gives offset −12.5, and
      // then raw 12.5 + (−12.5) = 0.0. The shown value is rounded to one decimal, so the result
      // can be off by up to 0.05 µm.
      string tmp = _stage_data.x_quad_pos;
      tmp = tmp.Substring(0, tmp.Length - 2);
      double tmp1 = Convert.ToDouble(tmp);
      zero_offset[XAXIS] = zero_offset[XAXIS] + (-1 * tmp1);
    }

    private void btnZeroY_Click(object sender, RoutedEventArgs e)
    {
      string tmp = _stage_data.y_quad_pos;
      tmp = tmp.Substring(0, tmp.Length - 2);
      double tmp1 = Convert.ToDouble(tmp);
      zero_offset[YAXIS] = zero_offset[YAXIS] + (-1 * tmp1);
    }

    private void btnZeroZ_Click(object sender, RoutedEventArgs e)
    {
      string tmp = _stage_data.z_quad_pos;
      tmp = tmp.Substring(0, tmp.Length - 2);
      double tmp1 = Convert.ToDouble(tmp);
      zero_offset[ZAXIS] = zero_offset[ZAXIS] + (-1 * tmp1);
    }

    private void btnZeroR_Click(object sender, RoutedEventArgs e)
    {
      string tmp = _stage_data.r_quad_pos;
      // R positions end in the one-character "°" suffix, so one character is removed instead of
      // two.
      tmp = tmp.Substring(0, tmp.Length - 1);
      double tmp1 = Convert.ToDouble(tmp);
      zero_offset[RAXIS] = zero_offset[RAXIS] + (-1 * tmp1);
    }

    private void btnSetX1_Click(object sender, RoutedEventArgs e)
    {
      // The mark is the shown text, with the zero offset in force at that moment included; go-to
      // later subtracts the offset in force then.
      _stage_data.x_mark_1_pos = _stage_data.x_quad_pos;
      clear_focus();
    }

    private void btnGoToX1_Click(object sender, RoutedEventArgs e)
    {
      if (!goto_block)
      {
        string tmp = _stage_data.x_mark_1_pos;
        tmp = tmp.Substring(0, tmp.Length - 2);
        // Reverses the display formula: (µm − offset) × 1000 / nm per count gives counts, rounded
        // by Convert.ToInt32; "1000.0µm" with offset 0 gives 2000 counts.
        byte[] tmp1 = System.BitConverter.GetBytes(Convert.ToInt32(((Convert.ToDouble(tmp) - zero_offset[XAXIS]) * 1000.0) / X_NM_PER_COUNT));
        // Bytes 0–1 are MGMSG_MOT_MOVE_ABSOLUTE low byte first; 0x91 sets the 0x80 data-follows
        // bit with 6 data bytes, namely 0x00, the channel and the count most significant byte
        // first on a little-endian machine, matching how parse_apt reads positions.
        byte[] tmp2 = { 0x53, 0x04, 0x06, 0x00, 0x91, 0x01, 0x00, XAXIS, tmp1[3], tmp1[2], tmp1[1], tmp1[0] };
        usb_write(tmp2, 12);
      }
      clear_focus();
    }

    private void btnSetX2_Click(object sender, RoutedEventArgs e)
    {
      _stage_data.x_mark_2_pos = _stage_data.x_quad_pos;
      clear_focus();
    }

    private void btnGoToX2_Click(object sender, RoutedEventArgs e)
    {
      if (!goto_block)
      {
        string tmp = _stage_data.x_mark_2_pos;
        tmp = tmp.Substring(0, tmp.Length - 2);
        byte[] tmp1 = System.BitConverter.GetBytes(Convert.ToInt32(((Convert.ToDouble(tmp) - zero_offset[XAXIS]) * 1000.0) / X_NM_PER_COUNT));
        byte[] tmp2 = { 0x53, 0x04, 0x06, 0x00, 0x91, 0x01, 0x00, XAXIS, tmp1[3], tmp1[2], tmp1[1], tmp1[0] };
        usb_write(tmp2, 12);
      }
      clear_focus();
    }

    private void GRDXAxis_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Sends a header-only message, with the channel in byte 2 like the status request, each time
      // the X axis area is clicked.
      byte[] tmp2 = { 0xE6, 0x04, XAXIS, 0x00, 0x11, 0x01 };
      usb_write(tmp2, 6);
      clear_focus();
    }

    private void btnSetY1_Click(object sender, RoutedEventArgs e)
    {
      _stage_data.y_mark_1_pos = _stage_data.y_quad_pos;
      clear_focus();
    }

    private void btnGoToY1_Click(object sender, RoutedEventArgs e)
    {
      if (!goto_block)
      {
        string tmp = _stage_data.y_mark_1_pos;
        tmp = tmp.Substring(0, tmp.Length - 2);
        // Same conversion as the X go-to, using the Y scale and offset.
        byte[] tmp1 = System.BitConverter.GetBytes(Convert.ToInt32(((Convert.ToDouble(tmp) - zero_offset[YAXIS]) * 1000.0) / Y_NM_PER_COUNT));
        byte[] tmp2 = { 0x53, 0x04, 0x06, 0x00, 0x91, 0x01, 0x00, YAXIS, tmp1[3], tmp1[2], tmp1[1], tmp1[0] };
        usb_write(tmp2, 12);
      }
      clear_focus();
    }

    private void btnSetY2_Click(object sender, RoutedEventArgs e)
    {
      _stage_data.y_mark_2_pos = _stage_data.y_quad_pos;
      clear_focus();
    }

    private void btnGoToY2_Click(object sender, RoutedEventArgs e)
    {
      if (!goto_block)
      {
        string tmp = _stage_data.y_mark_2_pos;
        tmp = tmp.Substring(0, tmp.Length - 2);
        byte[] tmp1 = System.BitConverter.GetBytes(Convert.ToInt32(((Convert.ToDouble(tmp) - zero_offset[YAXIS]) * 1000.0) / Y_NM_PER_COUNT));
        byte[] tmp2 = { 0x53, 0x04, 0x06, 0x00, 0x91, 0x01, 0x00, YAXIS, tmp1[3], tmp1[2], tmp1[1], tmp1[0] };
        usb_write(tmp2, 12);
      }
      clear_focus();
    }
    private void GRDYAxis_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      byte[] tmp2 = { 0xE6, 0x04, YAXIS, 0x00, 0x11, 0x01 };
      usb_write(tmp2, 6);
      clear_focus();
    }

    private void btnSetZ1_Click(object sender, RoutedEventArgs e)
    {
      _stage_data.z_mark_1_pos = _stage_data.z_quad_pos;
      clear_focus();
    }

    private void btnGoToZ1_Click(object sender, RoutedEventArgs e)
    {
      if (!goto_block)
      {
        string tmp = _stage_data.z_mark_1_pos;
        tmp = tmp.Substring(0, tmp.Length - 2);
        // Z uses 100 nm per count, so 200.0 µm with offset 0 gives 2000 counts.
        byte[] tmp1 = System.BitConverter.GetBytes(Convert.ToInt32(((Convert.ToDouble(tmp) - zero_offset[ZAXIS]) * 1000.0) / Z_NM_PER_COUNT));
        byte[] tmp2 = { 0x53, 0x04, 0x06, 0x00, 0x91, 0x01, 0x00, ZAXIS, tmp1[3], tmp1[2], tmp1[1], tmp1[0] };
        usb_write(tmp2, 12);
      }
      clear_focus();
    }

    private void btnSetZ2_Click(object sender, RoutedEventArgs e)
    {
      _stage_data.z_mark_2_pos = _stage_data.z_quad_pos;
      clear_focus();
    }

    private void btnGoToZ2_Click(object sender, RoutedEventArgs e)
    {
      if (!goto_block)
      {
        string tmp = _stage_data.z_mark_2_pos;
        tmp = tmp.Substring(0, tmp.Length - 2);
        byte[] tmp1 = System.BitConverter.GetBytes(Convert.ToInt32(((Convert.ToDouble(tmp) - zero_offset[ZAXIS]) * 1000.0) / Z_NM_PER_COUNT));
        byte[] tmp2 = { 0x53, 0x04, 0x06, 0x00, 0x91, 0x01, 0x00, ZAXIS, tmp1[3], tmp1[2], tmp1[1], tmp1[0] };
        usb_write(tmp2, 12);
      }
      clear_focus();
    }
    private void GRDZAxis_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      byte[] tmp2 = { 0xE6, 0x04, ZAXIS, 0x00, 0x11, 0x01 };
      usb_write(tmp2, 6);
      clear_focus();
    }

    private void btnSetR1_Click(object sender, RoutedEventArgs e)
    {
      _stage_data.r_mark_1_pos = _stage_data.r_quad_pos;
      clear_focus();
    }

    private void btnGoToR1_Click(object sender, RoutedEventArgs e)
    {
      if (!goto_block)
      {

        string tmp = _stage_data.r_mark_1_pos;
        tmp = tmp.Substring(0, tmp.Length - 1);
        // Degrees × 1000 / 0.12 gives counts; 1.2000° with offset 0 gives 10000.
        byte[] tmp1 = System.BitConverter.GetBytes(Convert.ToInt32(((Convert.ToDouble(tmp) - zero_offset[RAXIS]) * 1000.0) / R_MDEG_PER_COUNT));
        byte[] tmp2 = { 0x53, 0x04, 0x06, 0x00, 0x91, 0x01, 0x00, RAXIS, tmp1[3], tmp1[2], tmp1[1], tmp1[0] };
        usb_write(tmp2, 12);
      }
      clear_focus();
    }

    private void btnSetR2_Click(object sender, RoutedEventArgs e)
    {
      _stage_data.r_mark_2_pos = _stage_data.r_quad_pos;
      clear_focus();
    }

    private void btnGoToR2_Click(object sender, RoutedEventArgs e)
    {
      if (!goto_block)
      {

        string tmp = _stage_data.r_mark_2_pos;
        tmp = tmp.Substring(0, tmp.Length - 1);
        byte[] tmp1 = System.BitConverter.GetBytes(Convert.ToInt32(((Convert.ToDouble(tmp) - zero_offset[RAXIS]) * 1000.0) / R_MDEG_PER_COUNT));
        byte[] tmp2 = { 0x53, 0x04, 0x06, 0x00, 0x91, 0x01, 0x00, RAXIS, tmp1[3], tmp1[2], tmp1[1], tmp1[0] };
        usb_write(tmp2, 12);
      }
      clear_focus();
    }
    private void GRDRAxis_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // The same header-only message as for the other axes, sent with the R channel, which is 0.
      byte[] tmp2 = { 0xE6, 0x04, RAXIS, 0x00, 0x11, 0x01 };
      usb_write(tmp2, 6);
      clear_focus();
    }
    #endregion Button/Menu

    #region APT_Flags_Parameters

    /// <summary>
    /// Channel numbers sent in byte 2 of the status request and compared with data byte 1 in status
    /// replies.
    /// </summary>
    private const byte XAXIS = 0x01;
    private const byte YAXIS = 0x02;
    private const byte ZAXIS = 0x03;
    private const byte RAXIS = 0x00;

    /// <summary>
    /// Scale factors used both ways: parse_apt multiplies counts by them, and go-to divides by them
    /// to get counts.
    /// </summary>
    private const double X_NM_PER_COUNT = 500;
    private const double Y_NM_PER_COUNT = 500;
    private const double Z_NM_PER_COUNT = 100;
    private const double R_MDEG_PER_COUNT = 0.12;

    // Limit Switch
    private const byte NO_LIMIT = 0x01;
    private const byte MAKES_ON_CONTACT = 0x02;
    private const byte BREAKS_ON_CONTACT = 0x03;
    private const byte MAKES_HOMING_ONLY = 0x04;
    private const byte BREAKS_HOMING_ONLY = 0x05;
    private const byte REVERSE_LIMITS = 0x80;

    // Homing Direction
    private const byte HOME_TO_INDEX = 0x01;
    private const byte HOME_TO_LIMIT = 0x02;

    // Homing Direction
    private const byte HOME_CW = 0x01;
    private const byte HOME_CCW = 0x02;
    private const byte HOME_CW_FIRST = 0x03;
    private const byte HOME_CCW_FIRST = 0x04;

    // Messages
    private const int MGMSG_HW_REQ_INFO = 0x0005;
    private const int MGMSG_HW_GET_INFO = 0x0006;
    private const int MGMSG_MOD_SET_CHANENABLESTATE = 0x0210; //Set with only parameters
    private const int MGMSG_MOD_REQ_CHANENABLESTATE = 0x0211;
    private const int MGMSG_MOD_GET_CHANENABLESTATE = 0x0212;
    private const int MGMSG_MOT_SET_POSCOUNTER = 0x0410;  //Set with only parameters
    private const int MGMSG_MOT_REQ_POSCOUNTER = 0x0411;
    private const int MGMSG_MOT_GET_POSCOUNTER = 0x0412;
    private const int MGMSG_MOT_SET_ENCCOUNTER = 0x0409;  //Set with only parameters
    private const int MGMSG_MOT_REQ_ENCCOUNTER = 0x040A;
    private const int MGMSG_MOT_GET_ENCCOUNTER = 0x040B;
    private const int MGMSG_MOT_SET_POWERPARAMS = 0x0426; // Set with only parameters
    private const int MGMSG_MOT_REQ_POWERPARAMS = 0x0427;
    private const int MGMSG_MOT_GET_POWERPARAMS = 0x0428;
    private const int MGMSG_MOT_SET_GENMOVEPARAMS = 0x043A; // Set with only parameters
    private const int MGMSG_MOT_REQ_GENMOVEPARAMS = 0x043B;
    private const int MGMSG_MOT_GET_GENMOVEPARAMS = 0x043C;
    private const int MGMSG_MOT_MOVE_HOME = 0x0443; // Set with only parameters
    private const int MGMSG_MOT_MOVE_RELATIVE = 0x0448; // Set with only parameters
    /// <summary>
    /// The go-to handlers write this id as 0x53, 0x04, low byte first.
    /// </summary>
    private const int MGMSG_MOT_MOVE_ABSOLUTE = 0x0453; // Set with only parameters
    private const int MGMSG_MOT_MOVE_JOG = 0x046A;
    private const int MGMSG_MOT_MOVE_VELOCITY = 0x0457;
    private const int MGMSG_MOT_MOVE_STOP = 0x0465;
    /// <summary>
    /// The timer's request starts with this id as 0x80, 0x04.
    /// </summary>
    private const int MGMSG_MOT_REQ_STATUSUPDATE = 0x0480; // Set with only parameters
    /// <summary>
    /// parse_apt compares each rebuilt header id with this value and ignores any other message.
    /// </summary>
    private const int MGMSG_MOT_GET_STATUSUPDATE = 0x0481;
    private const int MGMSG_MOT_SET_EEPROMPARAMS = 0x04B9; // Set with only parameters
    private const int MGMSG_MOT_REQ_EEPROMPARAMS = 0x04BA;
    private const int MGMSG_MOT_GET_EEPROMPARAMS = 0x04BB;
    private const int MGMSG_MOT_SET_PMDSTAGEAXISPARAMS = 0x04F0;  //Set with only parameters
    private const int MGMSG_MOT_REQ_PMDSTAGEAXISPARAMS = 0x04F1;
    private const int MGMSG_MOT_GET_PMDSTAGEAXISPARAMS = 0x04F2;
    private const int MGMSG_LA_SET_MAGNIFICATION = 0x0840; // Set with only parameters
    private const int MGMSG_LA_REQ_MAGNIFICATION = 0x0841;
    private const int MGMSG_LA_GET_MAGNIFICATION = 0x0842;

    #endregion APT_Flags_Parameters
  }
}
