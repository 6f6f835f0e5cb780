using CefSharp;
using CefSharp.Wpf;
using MyChart;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows;

namespace unit_app
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        //======================新功能=====================
        public class TimesDate
        {
            /// <summary>
            /// Elapsed time accumulated in ticks since the last firing; TimesLoop subtracts one
            /// period per firing, so any remainder carries into the next period.
            /// </summary>
            public Int64 Cnt { get; set; }
            /// <summary>
            /// Period in milliseconds; zero or a negative value keeps the timer from ever firing.
            /// </summary>
            public Int64 Delay { get; set; }
            /// <summary>
            /// Name of the page's JavaScript function, which is invoked as Name() with no
            /// arguments; it also serves as the key for updates, pauses and removal.
            /// </summary>
            public string Name { get; set; }
            public bool Pause { get; set; }
            /// <summary>
            /// Time of the last poll; TimesLoop adds the gap since this moment to Cnt and then
            /// moves it forward.
            /// </summary>
            public DateTime OldTime { get; set; }
        }
        /// <summary>
        /// Shared by the JavaScript-bound methods and the timer thread, and accessed without a
        /// lock.
        /// </summary>
        public static List<TimesDate> listTimes = new List<TimesDate>();
        /// <summary>
        /// Parses keys "TimeN_Name" and "TimeN_Delay" for N = 0, 1, 2 … up to 99, stopping at the
        /// first N for which either key is missing. For example,
        /// "Time0_Name":"tick","Time0_Delay":"500" yields a timer named tick with a 500 ms period.
        /// Returns "ok", or the exception message if a value cannot be parsed; in that case, timers
        /// handled before the failure stay in the list.
        /// </summary>
        public static string setTimesData(string cmd)
        {
            try
            {
                for (int i = 0; i < 100; i++)
                {
                    bool isNew = true;
                    TimesDate timesDate = new TimesDate();
                    // The value is read from just after the opening quote of the value up to the
                    // next quote, so values must be plain quoted strings, as in JSON.
                    string nameKey = "\"Time" + i + "_Name\":\"";
                    string delayKey = "\"Time" + i + "_Delay\":\"";
                    int n = cmd.IndexOf(nameKey);
                    int m = cmd.IndexOf(delayKey);
                    if (n >= 0 && m >= 0)
                    {
                        timesDate.Cnt = 0;
                        timesDate.Pause = false;
                        timesDate.OldTime = DateTime.Now;
                        timesDate.Name = cmd.Substring(n + nameKey.Length, cmd.IndexOf("\"", n + nameKey.Length) - (n + nameKey.Length));
                        timesDate.Delay = Convert.ToInt64(cmd.Substring(m + delayKey.Length, cmd.IndexOf("\"", m + delayKey.Length) - (m + delayKey.Length)));
                        // A name that already exists takes the new delay and is unpaused, but its
                        // Cnt and OldTime are kept, so time already accumulated still counts
                        // toward the next firing.
                        for (int j = 0; j < listTimes.Count; j++)
                        {
                            if (listTimes[j].Name == timesDate.Name)
                            {
                                isNew = false;
                                listTimes[j].Delay = timesDate.Delay;
                                listTimes[j].Pause = false;
                                break;
                            }
                        }
                        if (isNew)
                        {
                            listTimes.Add(timesDate);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "ok";
        }
        /// <summary>
        /// When clear is "all" in any letter case, every timer is removed; otherwise, timers whose
        /// Name equals Name are removed. An unknown name still returns "ok". A null clear throws;
        /// the JsObj wrapper turns that into "False".
        /// </summary>
        public static string setTimeClear(string Name, string clear)
        {
            clear = clear.ToLower();
            if (clear == "all")
            {
                listTimes.Clear();
            }
            else
            {
                for (int i = 0; i < listTimes.Count; i++)
                {
                    if (listTimes[i].Name == Name)
                    {
                        listTimes.RemoveAt(i);
                    }
                }
            }
            return "ok";
        }
        /// <summary>
        /// Restarts the named timer's period from now with a new delay in milliseconds. An unknown
        /// name changes nothing and returns "ok"; a non-numeric delay returns the conversion error
        /// message.
        /// </summary>
        public static string setDelay(string fun, string delay)
        {
            try
            {
                for (int i = 0; i < listTimes.Count; i++)
                {
                    if (listTimes[i].Name == fun)
                    {
                        listTimes[i].Cnt = 0;
                        listTimes[i].OldTime = DateTime.Now;
                        listTimes[i].Delay = Convert.ToInt64(delay);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "ok";
        }
        /// <summary>
        /// Pausing or resuming also zeroes Cnt and resets OldTime, so a resumed timer waits a full
        /// period before it fires.
        /// </summary>
        public static string setPause(string fun, bool flag)
        {
            try
            {
                for (int i = 0; i < listTimes.Count; i++)
                {
                    if (listTimes[i].Name == fun)
                    {
                        listTimes[i].Cnt = 0;
                        listTimes[i].Pause = flag;
                        listTimes[i].OldTime = DateTime.Now;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "ok";
        }
        private static Thread timesThread;
        /// <summary>
        /// Each pass adds the time since the previous pass to each active timer. It fires when the
        /// accumulated milliseconds reach Delay: with Delay 100 and 105 ms accumulated, Name() runs
        /// and Cnt keeps 5 ms. One pass fires a timer at most once, so a backlog of several periods
        /// drains over several passes.
        /// </summary>
        private void TimesLoop(object state)
        {
            while (true)
            {
                try
                {
                    for (int i = 0; i < listTimes.Count; i++)
                    {
                        DateTime Current = DateTime.Now;
                        TimeSpan diff = Current.Subtract(listTimes[i].OldTime);
                        // OldTime moves forward even for paused or zero-delay timers, so time
                        // spent paused is never added to Cnt after resuming.
                        listTimes[i].OldTime = Current;
                        if (diff.Ticks > 0 && !listTimes[i].Pause && listTimes[i].Delay > 0)
                        {
                            listTimes[i].Cnt += diff.Ticks;
                            if (listTimes[i].Cnt / TimeSpan.TicksPerMillisecond >= listTimes[i].Delay)
                            {
                                listTimes[i].Cnt -= listTimes[i].Delay * TimeSpan.TicksPerMillisecond;
                                cefsharp.ExecuteScriptAsync(listTimes[i].Name + "()");
                            }
                        }
                    }
                    // The 10 ms sleep sets the polling granularity: a timer fires up to about one
                    // pass late, and the carried remainder keeps the average rate close to Delay.
                    Thread.Sleep(10);
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Returned to the page by getVersion.
        /// </summary>
        public string Version = "V35";
        //设置地址
        string Addr_ini = Directory.GetCurrentDirectory() + "\\Seting.ini";
        #region 定时器
        /// <summary>
        /// Starts the timer polling thread; it is a background thread, so it does not keep the
        /// process alive, and Window_Closing aborts it explicitly.
        /// </summary>
        public void TimesInit()
        {
            timesThread = new Thread(new ParameterizedThreadStart(TimesLoop));
            timesThread.Priority = ThreadPriority.Lowest;
            timesThread.IsBackground = true;
            timesThread.Start();
        }

        #endregion

        //=======================CallBack================
        public class CallbackObjectForJs
        {
            #region CNBUS测试
            /// <summary>
            /// 生成数据图表
            /// </summary>
            /// <param name="str">名字</param>
            /// <returns></returns>
            public string setChartInit(string str)
            {
                // Chart creation is run on the window's UI thread through fw.Dispatcher; the
                // string returned by ChartInit is not passed back, and the page always receives
                // "ok".
                fw.Dispatcher.Invoke(new Action(() => { ChartInit(str); }));
                return "ok";
            }
            /// <summary>
            /// Passes straight through to ChartAdd on the calling thread; ChartInit must have
            /// created the chart first.
            /// </summary>
            public string setChartAdd(string str)
            {
                return ChartAdd(str);
            }
            public string setChartShow()
            {
                return ChartShow();
            }
            #endregion
            public string getVersion()
            {
                return fw.Version;
            }
            /// <summary>
            /// Same INI path as the window's Addr_ini, computed from the working directory at the
            /// time this object is created.
            /// </summary>
            string Addr = Directory.GetCurrentDirectory() + "\\Seting.ini";
            #region printer节拍传送
            /// <summary>
            ///  添加或修改定时器1
            /// </summary>
            /// <param name="cmd"></param>
            /// <returns></returns>
            public string setTimes(string cmd)
            {
                // The try/catch replaces any exception that escapes with "False"; failures that
                // setTimesData catches itself come back as their message instead.
                try
                {
                    return setTimesData(cmd);
                }
                catch
                {
                    return "False";
                }
            }

            /// <summary>
            /// 删除
            /// </summary>
            /// <param name="cmd"></param>
            /// <returns></returns>
            public string setTimesClear(string cmd, string clear = "")
            {
                try
                {
                    return setTimeClear(cmd, clear);
                }
                catch
                {
                    return "False";
                }
            }

            /// <summary>
            /// 设置延迟
            /// </summary>
            /// <param name="fun"></param>
            /// <param name="delay"></param>
            /// <returns></returns>
            public string setTimeDelay(string fun, string delay)
            {
                try
                {
                    return setDelay(fun, delay);
                }
                catch
                {
                    return "False";
                }
            }

            /// <summary>
            /// 设置暂停
            /// </summary>
            /// <param name="fun"></param>
            /// <param name="flag"></param>
            /// <returns></returns>
            public string setTimePause(string fun, bool flag)
            {
                try
                {
                    return setPause(fun, flag);
                }
                catch
                {
                    return "False";
                }
            }
            #endregion
            #region 窗体相关
            /// <summary>
            /// The confirmation box is shown on the calling thread; only on Yes is Close dispatched
            /// to the UI thread, which raises Window_Closing and tears the process down.
            /// </summary>
            public string exit_windows()
            {
                try
                {
                    if(System.Windows.MessageBox.Show("您确定退出？", "警告", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        fw.Dispatcher.Invoke(new Action(() => { fw.Close(); }));
                    }
                    return "ok";
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);
                    return "False";
                }
            }
            #endregion
            #region 串口操作
            /// <summary>
            /// 查找设备中的所有串口
            /// </summary>
            /// <returns></returns>
            public string getSerialFind()
            {
                try
                {
                    string str = "";
                    string[] ComPortStr = System.IO.Ports.SerialPort.GetPortNames();
                    for (int i = 0; i < ComPortStr.Length; i++)
                    {
                        str += ComPortStr[i] + ",";
                    }
                    if (str.Length > 0)
                    {
                        str = str.Substring(0, str.Length - 1);
                    }
                    return str;
                }
                catch
                {
                    return "False";
                }
            }
            /// <summary>
            /// 获取串口库信息
            /// </summary>
            /// <returns></returns>
            public string getSerialInfo()
            {
                try
                {
                    string str = "";
                    str += "{'data':[";
                    if (serial != null)
                        for (int i = 0; i < serial.Length; i++)
                        {
                            str += "{";
                            str += "'PortOpen':'" + serial[i].SeriesPort.IsOpen.ToString() + "',";
                            str += "'PortName':'" + serial[i].SeriesPort.PortName + "',";
                            str += "'BaudRate':'" + serial[i].SeriesPort.BaudRate + "',";
                            str += "'DataBits':'" + serial[i].SeriesPort.DataBits + "',";
                            str += "'Parity':'" + serial[i].SeriesPort.Parity + "'";
                            str += "},";
                        }
                    else
                    {
                        str += "[";
                    }
                    str = str.Substring(0, str.Length - 1);
                    str += "]}";
                    str = my_Serial.StrToJson(str);
                    return str;

                }
                catch
                {
                    return "False";
                }
            }

            /// <summary>
            /// 获取串口数量
            /// </summary>
            /// <returns></returns>
            public string getSerialObj()
            {
                try
                {
                    if (serial == null)
                    {
                        return "0";
                    }
                    return serial.Length.ToString();
                }
                catch
                {
                    return "False";
                }
            }

            /// <summary>
            /// 设置串口数量
            /// </summary>
            /// <param name="sum"></param>
            /// <returns></returns>
            public string setSerialObj(int sum)
            {
                try
                {
                    if (serial != null)
                    {
                        for (int i = 0; i < serial.Length; i++)
                        {
                            serial[i].SerialClose();
                        }
                    }
                    serial = new my_Serial[sum];
                    for (int i = 0; i < serial.Length; i++)
                    {
                        serial[i] = new my_Serial();
                        serial[i].myIndex = i;
                    }
                    return "true";
                }
                catch
                {
                    return "false";
                }
            }
            /// <summary>
            /// Null until setSerialObj is called; the index-based methods below expect it to be
            /// filled and the index to be in range.
            /// </summary>
            public my_Serial[] serial = null;//声明库数组对象

            /// <summary>
            /// 设置回调
            /// </summary>
            /// <param name="index">串口号</param>
            /// <param name="callbackFun"></param>
            /// <returns></returns>
            public string setRxdCallback(int index, CefSharp.IJavascriptCallback callbackFun)
            {
                serial[index].RxdCallback = callbackFun;
                return "true";
            }

            /// <summary>
            /// 发送数据不需要回调
            /// </summary>
            /// <param name="index">串口号</param>
            /// <param name="cmd">数据</param>
            /// <param name="type">数据类型 string和hex</param>
            /// <returns></returns>
            public string setTxdNotCallback(int index, string cmd, string type = "string")
            {
                if (type == "string")
                {
                    return serial[index].Series_DataSend(cmd, false);
                }
                else
                {
                    return serial[index].Series_DataSend(cmd, true);
                }
            }

            /// <summary>
            /// 读取接收缓冲
            /// </summary>
            /// <param name="index">串口号</param>
            /// <returns></returns>
            public string getRxdBuff(int index)
            {
                return serial[index].GetRxdBuff();
            }

            /// <summary>
            /// 查询串口是否打开
            /// </summary>
            /// <returns></returns>
            public string getSerialIsOpen(int index)
            {
                try
                {
                    string str = serial[index].SerialIsOpen();
                    return str;
                }
                catch
                {
                    return "False";
                }
            }

            /// <summary>
            /// 打开串口
            /// </summary>
            /// <param name="PortName">串口名</param>
            /// <param name="BaudRate">波特率</param>
            /// <param name="Parity">校验</param>
            /// <param name="StopBits">停止位</param>
            /// <param name="DataBits">数据位</param>
            /// <returns></returns>
            public string setSerialOpen(int index, string PortName, int BaudRate, string Parity, string StopBits, int DataBits)
            {
                try
                {
                    return serial[index].SerialOpen(PortName, BaudRate, Parity, StopBits, DataBits);
                }
                catch
                {
                    return "False";
                }
            }

            /// <summary>
            /// 关闭串口
            /// </summary>
            /// <returns></returns>
            public string setSerialClose(int index)
            {
                try
                {
                    return serial[index].SerialClose();
                }
                catch
                {
                    return "False";
                }
            }

            /// <summary>
            /// 获取空闲期间距离
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            public string getFreeTime(int index)
            {
                try
                {
                    double time = serial[index].GetFreeTime();
                    return time.ToString();
                }
                catch
                {
                    return "False";
                }
            }

            /// <summary>
            /// 串口通讯 5个参数
            /// </summary>
            /// <param name="port"></param>
            /// <param name="cmd"></param>
            /// <param name="callbackFun"></param>
            /// <param name="setFreeTime"></param>
            /// <param name="MinTime"></param>
            /// <param name="MaxTime"></param>
            /// <param name="StrFlag"></param>
            /// <returns></returns>
            public string getSerialComm(int port, string cmd, CefSharp.IJavascriptCallback callbackFun, int setFreeTime, int MinTime, int MaxTime, string StrFlag)
            {
                try
                {
                    return serial[port].SerialComm(cmd, callbackFun, setFreeTime, MinTime, MaxTime, StrFlag);
                }
                catch
                {
                    return my_Serial.StrToJson("{'status':'Error: Serial Failed', 'data': ''}");
                }
            }
            #endregion
            #region 窗体ini
            /// <summary>
            /// 写Ini
            /// </summary>
            /// <param name="section"></param>
            /// <param name="key"></param>
            /// <param name="val"></param>
            /// <returns></returns>
            public string setIni(string section, string key, string val)
            {
                try
                {
                    WritePrivateProfileString(section, key, val, Addr);
                    return "true";
                }
                catch(Exception e)
                {
                    System.Windows.MessageBox.Show(e.ToString());
                    return "false";
                }
            }

            /// <summary>
            /// 读Ini
            /// </summary>
            /// <param name="section"></param>
            /// <param name="key"></param>
            /// <param name="def_val"></param>
            /// <returns></returns>
            public string getIni(string section, string key, string def_val)
            {
                try
                {
                    StringBuilder temp = new StringBuilder(255);
                    GetPrivateProfileString(section, key, def_val, temp, 255, Addr);
                    return temp.ToString();
                }
                catch
                {
                    return "False";
                }
            }
            #endregion
            /// <summary>
            /// Writes the text to the file the user picks; returns "true" only on a successful
            /// save, and "false" on cancel or on error, after showing the error.
            /// </summary>
            public string saveFile(string str, string name)
            {
                try
                {
                    Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                    
                    dialog.FileName = name;//设置文件名   
                    dialog.Filter = "文件|*.*";
                    if (dialog.ShowDialog() == true)
                    {
                        File.WriteAllText(dialog.FileName, str);
                        return "true";
                    }
                }
                catch(Exception e)
                {
                    System.Windows.MessageBox.Show(e.ToString());
                }
                return "false";
            }

            /// <summary>
            /// Returns the chosen file's contents decoded as UTF-8, or "false" on cancel or error;
            /// a file whose contents are exactly "false" cannot be told apart from these cases.
            /// </summary>
            public string readFile()
            {
                try
                {
                    Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                    dialog.Filter = "文件|*.*";
                    if (dialog.ShowDialog() == true)
                    {
                       return File.ReadAllText(dialog.FileName, Encoding.UTF8);
                    }
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.ToString());
                }
                return "false";
            }

            /// <summary>
            /// Blocks the calling thread until the user closes the box, and always returns "true".
            /// </summary>
            public string messageBox(string str)
            {
                try
                {
                    System.Windows.MessageBox.Show(str);
                }
                catch(Exception e)
                {
                    System.Windows.MessageBox.Show(e.ToString());
                }
                return "true";
            }

            /// <summary>
            /// Sets the window title and the caption of the button that reloads the page, on the UI
            /// thread.
            /// </summary>
            public string setLanguage(string Title, string Refresh)
            {
                fw.Dispatcher.Invoke(new Action(() => {
                    fw.Title = Title;
                    fw.button.Content = Refresh;
                }));
                return "ok";
            }
        }
        #region 串口类
        /// <summary>
        /// Wraps one SerialPort. A receive handler fills RxdBuff/RxdCnt and updates FreeTime, while
        /// the send and exchange methods read and reset the same counters.
        /// </summary>
        public class my_Serial
        {
            #region 子线程方法
            /// <summary>
            /// 打开串口
            /// </summary>
            /// <param name="PortName"></param>
            /// <param name="BaudRate"></param>
            /// <param name="Parity"></param>
            /// <param name="StopBits"></param>
            /// <param name="DataBits"></param>
            /// <returns></returns>
            public string SerialOpen(string PortName, int BaudRate, string Parity, string StopBits, int DataBits)
            {
                try
                {
                    SeriesPort.PortName = PortName;
                    SeriesPort.BaudRate = BaudRate;
                    SeriesPort.Parity = (Parity)Enum.Parse(typeof(Parity), Parity);
                    SeriesPort.StopBits = (StopBits)Enum.Parse(typeof(StopBits), StopBits);
                    SeriesPort.DataBits = DataBits;
                    // The driver-side read buffer is requested at 16 bytes; bytes are drained into
                    // RxdBuff by Series_DataReceived.
                    SeriesPort.ReadBufferSize = 16;
                    SeriesPort.Open();
                    // Drops anything already buffered when the port opened, so the first read or
                    // exchange sees only data that arrives afterward.
                    SeriesPort.DiscardInBuffer();//丢弃数据
                    return "true";
                }
                catch(Exception e)
                {
                    return e.Message;
                }
            }
            #endregion
            public string SerialIsOpen()
            {
                return SeriesPort.IsOpen.ToString();
            }
            #region 子线程
            /// <summary>
            /// This thread only subscribes the receive handler and then ends; the DataReceived
            /// events themselves are raised by SerialPort on its own threads.
            /// </summary>
            private Thread thread;
            private object locker = new object();
            /// <summary>
            /// Set while a callback-driven exchange is running, so that SerialComm holds off new
            /// exchanges until it is cleared.
            /// </summary>
            private bool ThreadBusyFlag = false;
            /// <summary>
            /// 日期基类
            /// </summary>
            private DateTime FreeTime = DateTime.Now;
            //申明全局的下位机对象
            public SerialPort SeriesPort = new SerialPort();
            /// <summary>
            /// Position in the owning serial array, echoed back to callbacks so the page can tell
            /// which port answered.
            /// </summary>
            public int myIndex = 0;
            public my_Serial()
            {
                //开辟串口处理线程
                thread = new Thread(() =>
                {
                    SeriesPort.DataReceived += new SerialDataReceivedEventHandler(Series_DataReceived);
                }, 0);
                thread.IsBackground = true;
                thread.Start();
            }
            #endregion
            #region 主线程方法
            #region Js接口
            /// <summary>
            /// 串口1缓冲
            /// </summary>
            /// <returns></returns>
            public string GetRxdBuff()
            {
                string str = "";
                for (int i = 0; i < RxdCnt; i++)
                {
                    str += RxdBuff[i].ToString("X2");
                }
                RxdCnt = 0;
                return str;
            }

            /// <summary>
            /// 字符串转byte[]
            /// </summary>
            /// <param name="str"></param>
            /// <param name="OutBuffer"></param>
            public void StringToHex(string str, params byte[] OutBuffer)
            {
                int cnt = 0;
                str = str.Replace(" ", "");
                for (int i = 0; i < (str.Length - 2); )
                {
                    if (i == 0)
                        i = i + 2;
                    else
                        i = i + 3;
                    str = str.Insert(i, " ");
                    // Trim removes the space appended past the final pair, so Split produces no
                    // empty last item.
                    str = str.Trim();
                }
                string[] StrArray = str.Split(' ');
                foreach (string s in StrArray)
                {
                    OutBuffer[cnt++] = Convert.ToByte(s, 16);
                }
            }
            /// <summary>
            /// 发送数据
            /// </summary>
            /// <param name="str"></param>
            /// <returns></returns>
            public string Series_DataSend(string str, bool HexFlag)
            {
                try
                {
                    if (HexFlag)
                    {
                        str = str.Replace(" ", "");
                        byte[] TxBuff = new byte[str.Length / 2 + str.Length % 2];
                        StringToHex(str, TxBuff);
                        SeriesPort.Write(TxBuff, 0, TxBuff.Length);
                    }
                    else
                    {
                        SeriesPort.Write(str);
                    }
                    FreeTime = DateTime.Now;
                    return "true";
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }

            /// <summary>
            ///  发送数据
            /// </summary>
            /// <param name="OutBuffer"></param>
            public string Series_DataSend(params byte[] OutBuffer)
            {
                int flag = 0;
                try
                {
                    SeriesPort.Write(OutBuffer, 0, OutBuffer.Length);
                }
                catch (Exception e)
                {
                    flag = 1;
                    System.Windows.MessageBox.Show(e.Message);
                }
                FreeTime = DateTime.Now;
                return flag.ToString();
            }

            /// <summary>
            /// 串口关闭
            /// </summary>
            /// <returns></returns>
            public string SerialClose()
            {
                try
                {
                    SeriesPort.Close();
                    return "true";
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);
                }
                return "false";
            }
            /// <summary>
            /// 字符串解码
            /// </summary>
            /// <param name="str"></param>
            /// <returns></returns>
            public static string StrToJson(string str)
            {
                str = str.Replace("\r", "");
                str = str.Replace("\n", "");
                str = str.Replace("'", "\"");
                return str;
            }
            /// <summary>
            /// 获取空闲期间距离
            /// </summary>
            /// <returns></returns>
            public double GetFreeTime()
            {
                return (DateTime.Now - FreeTime).TotalMilliseconds;
            }
            /// <summary>
            /// 串口通讯和返回
            /// </summary>
            /// <param name="cmd"></param>
            /// <param name="setFreeTime"></param>
            /// <param name="MinTime"></param>
            /// <param name="MaxTime"></param>
            /// <param name="StrFlag"></param>
            /// <returns></returns>
            private string Comm(string cmd, int setFreeTime, int MinTime, int MaxTime, string StrFlag)
            {
                DateTime oldTime = new DateTime();
                string str = "";
                string buff = "";
                string json = "";
                int idleTime = 0;
                int totalTime = 0;
                int lastRxdCnt = 0;
                //数据类型
                if (StrFlag.ToLower() == "string")
                {
                    str = Series_DataSend(cmd, false);
                }
                else
                {
                    str = Series_DataSend(cmd, true);
                }
                //发送成功
                if(str == "true")
                {
                    // Clears leftover received bytes, so the reply holds only what arrives after
                    // this send.
                    RxdCnt = 0;
                    while (true)
                    {
                        try
                        {
                            // Refreshing FreeTime on each step keeps GetFreeTime near zero during
                            // the exchange, which makes other SerialComm calls wait for this one.
                            FreeTime = DateTime.Now;
                            if (lastRxdCnt != RxdCnt && totalTime < MaxTime)
                            {
                                idleTime = 0;
                                lastRxdCnt = RxdCnt;
                            }
                            else if ((idleTime >= MinTime && RxdCnt > 0) || (totalTime >= MaxTime))
                            {
                                if (StrFlag.ToLower() == "string")
                                {
                                    for (int i = 0; i < RxdCnt; i++)
                                    {
                                        // String mode maps each byte directly to a char; hex mode
                                        // produces "01,AB," with a trailing comma.
                                        buff += ((char)RxdBuff[i]);
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < RxdCnt; i++)
                                    {
                                        buff += RxdBuff[i].ToString("X2") + ",";
                                    }
                                }
                                json = StrToJson("{'cmd':'" + cmd + "', 'status':'ok', 'data': '" + buff + "'}");
                                break;
                            }
                            idleTime++;
                            totalTime++;
                            // Busy-waits until the clock's millisecond value changes, which is
                            // what makes each loop step roughly one millisecond. On the first
                            // pass, oldTime is the default date with millisecond 0, so the wait
                            // usually ends immediately.
                            while (oldTime.Millisecond == DateTime.Now.Millisecond)
                            {
                                Thread.Sleep(0);
                            }
                            oldTime = DateTime.Now;
                        }
                        catch(Exception e)
                        {
                            json = StrToJson("{'cmd':'" + cmd + "', 'status':'Error: " + e.ToString() + "', 'data': ''}");
                            break;
                        }
                    }
                }
                else
                {
                    json = StrToJson("{'cmd':'" + cmd + "', 'status':'Error: " + str + "', 'data': ''}");
                }
                return json;
            }
            /// <summary>
            /// 串口通讯
            /// </summary>
            /// <param name="cmd"></param>
            /// <param name="callback"></param>
            /// <param name="setFreeTime"></param>
            /// <param name="MinTime"></param>
            /// <param name="MaxTime"></param>
            /// <param name="StrFlag"></param>
            /// <returns></returns>
            public string SerialComm(string cmd, CefSharp.IJavascriptCallback callback, int setFreeTime, int MinTime, int MaxTime, string StrFlag)
            {
                int cnt = 0;
                string json = "";
                DateTime oldTime = new DateTime();
                //不允许多线程
                while (GetFreeTime() < setFreeTime|| ThreadBusyFlag)
                {
                    if((cnt = cnt + 1) >= MaxTime)
                    {
                        json = StrToJson("{'cmd':'" + cmd + "', 'status':'Error: OverTime', 'data': ''}");
                        if (callback != null)
                        {
                            if (callback.CanExecute)
                            {
                                callback.ExecuteAsync(myIndex, json);
                            }
                        }
                        return json;
                    }
                    while (oldTime.Millisecond == DateTime.Now.Millisecond)
                    {
                        Thread.Sleep(0);
                    }
                    oldTime = DateTime.Now;
                }
                if (callback != null)
                {
                    new Thread(() => {
                        // The lock serializes the callback-driven exchanges on this port, and
                        // ThreadBusyFlag lets the wait loop above see that one is in progress.
                        lock (locker)
                        {
                            //不允许多线程
                            ThreadBusyFlag = true;
                            json = Comm(cmd, setFreeTime, MinTime, MaxTime, StrFlag);
                            //执行回调
                            if (callback != null)
                            {
                                if (callback.CanExecute)
                                {
                                    callback.ExecuteAsync(myIndex, json);
                                }
                            }
                            ThreadBusyFlag = false;
                        }
                    }).Start();
                }
                else
                {
                    json = Comm(cmd, setFreeTime, MinTime, MaxTime, StrFlag);
                }
                return json;
            }
            #endregion
            #endregion
            #region 串口收发数据
            /// <summary>
            /// Optional page callback invoked with each received chunk.
            /// </summary>
            public IJavascriptCallback RxdCallback = null;
            /// <summary>
            /// Circular store shared by GetRxdBuff and Comm; it holds up to 1024 bytes, after which
            /// writing restarts at index 0, overwriting the oldest bytes.
            /// </summary>
            private byte[] RxdBuff = new byte[1024];
            private int RxdCnt = 0;
            /// <summary>
            /// 接串口数据回调
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void Series_DataReceived(object sender, SerialDataReceivedEventArgs e)
            {
                try
                {
                    while (SeriesPort.IsOpen && (SeriesPort.BytesToRead > 0))
                    {
                        string str = "";
                        int Rxdlength = SeriesPort.BytesToRead;
                        byte[] RxdData = new byte[Rxdlength];
                        SeriesPort.Read(RxdData, 0, Rxdlength);
                        for (int i = 0; i < Rxdlength; i++)
                        {
                            if (RxdCnt >= RxdBuff.Length)
                            {
                                RxdCnt = 0;
                            }
                            RxdBuff[RxdCnt++] = RxdData[i];
                            str += RxdData[i].ToString("X2");
                        }
                        FreeTime = DateTime.Now;
                        //回调
                        if (RxdCallback != null)
                        {
                            //可执行状态
                            if (RxdCallback.CanExecute)
                            {
                                string json = StrToJson("{'index':'" + myIndex + "', 'status':'ok', 'data': '" + str + "'}");
                                RxdCallback.ExecuteAsync(json);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            #endregion
        }
        #endregion
        #region 托管DLL函数
        /// <summary>
        /// Win32 INI read and write, used for the page-driven settings and for per-page zoom
        /// levels.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        #endregion
        #region 图表动态库
        /// <summary>
        /// One chart at a time: ChartInit replaces it, and ChartAdd and ChartShow act on the
        /// current one.
        /// </summary>
        public static Chart chart;
        /// <summary>
        /// Set at the end of the constructor; the bound JsObj methods use it to reach the window
        /// and its Dispatcher.
        /// </summary>
        public static MainWindow fw;
        /// <summary>
        /// 动态生成chart
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ChartInit(string str)
        {
            ArrayList parts = new ArrayList();
            int n = 0;
            while (n < str.Length)
            {
                int m = str.IndexOf(",", n);
                if (m >= 0)
                {
                    parts.Add(str.Substring(n, m - n));
                    n = m + 1;
                }
                else
                {
                    parts.Add(str.Substring(n, str.Length - n));
                    break;
                }
            }
            string[] names = new string[parts.Count];
            for (int i = 0; i < parts.Count; i++)
            {
                names[i] = (string)parts[i];
            }
            if (chart != null) chart.Dispose();
            chart = new Chart(names);
            return "ok";
        }
        /// <summary>
        /// 更新chart 取值按递增，每个线用逗号分
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ChartAdd(string str)
        {
            ArrayList parts = new ArrayList();
            int n = 0;
            while (n < str.Length)
            {
                int m = str.IndexOf(",", n);
                if (m >= 0)
                {
                    parts.Add(str.Substring(n, m - n));
                    n = m + 1;
                }
                else
                {
                    parts.Add(str.Substring(n, str.Length - n));
                    break;
                }
            }
            float[] values = new float[parts.Count];
            for (int i = 0; i < parts.Count; i++)
            {
                values[i] = (float)Convert.ToDouble(parts[i]);
            }
            chart.Updata(values);
            return "ok";
        }

        /// <summary>
        /// Requires the chart created by ChartInit.
        /// </summary>
        public static string ChartShow()
        {
            chart.Show();
            return "ok";
        }
        #endregion
        /// <summary>
        /// The CefSharp settings are applied before the object is registered. The page loads
        /// html/index.html from the application folder, and the timer thread starts before fw is
        /// assigned; TimesLoop uses the browser field directly and not fw.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            //Js交互功能
            CefSharpSettings.WcfEnabled = true;
            CefSharpSettings.LegacyJavascriptBindingEnabled = true;

            
            cefsharp.Address = AppDomain.CurrentDomain.BaseDirectory + "html/index.html";
            // Registered as synchronous, so page calls receive the string results directly.
            cefsharp.JavascriptObjectRepository.Register("JsObj", new CallbackObjectForJs(), false, BindingOptions.DefaultBinder);
            cefsharp.DownloadHandler = new MyDownloadHandler();
            cefsharp.MenuHandler = new MenuHandler();
            // Starts the timer polling thread; timers added later by the page begin running at
            // once.
            TimesInit();
            fw = this;
        }
        #region 窗体
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion

        #region cefsharp_缩放缩小2个
        private void button_Click_1(object sender, RoutedEventArgs e)
        {
            // Reloads the current page without bypassing the cache.
            cefsharp.GetBrowser().Reload(false);
        }
        private bool ImportJavascriptFile(string url)
        {
            url = HttpUtility.UrlDecode(url.Substring(8, url.Length - 8));
            int n = url.LastIndexOf("/") + 1;
            int m = url.LastIndexOf(".html");
            string name = url.Substring(n, m - n);
           string html = File.ReadAllText(url, Encoding.UTF8);
            n = html.IndexOf("script src=\"");
            m = html.IndexOf("\"></script>");
            string jquery = "jquery-3.3.1.min.js";
            if (n >= 0 && m >= 0)
            {
                string scriptName = html.Substring(m - jquery.Length, jquery.Length);
                if (scriptName != jquery)
                {
                    string scripts = "";
                    scripts += "\r\n";
                    scripts += "      <script src=\"../jquery/jquery-3.3.1.min.js\"></script>\r\n";
                    scripts += "      <script src=\"files/"+name+"/login.js\"></script>\r\n";
                    scripts += "\r\n";
                    html = html.Insert(n - 2, scripts);
                    File.WriteAllText(url, html, Encoding.UTF8);
                }
            }
            return false;
        }
        /// <summary>
        /// Toggles the label between one and two full-width spaces on each click.
        /// </summary>
        private void label0_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (label0.Content.ToString() == "　")
            {
                label0.Content = "　　";
            }
            else
            {
                label0.Content = "　";
            }
        }
        /// <summary>
        /// Applies the zoom level and stores it under the key "ZoomLevel_" plus the last path
        /// segment of the address; for .../html/index.html, the key is ZoomLevel_index.html. Pages
        /// with the same file name share a setting.
        /// </summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            cefsharp.SetZoomLevel(e.NewValue);
            string name = cefsharp.Address.Substring(cefsharp.Address.LastIndexOf("/"), cefsharp.Address.Length - cefsharp.Address.LastIndexOf("/")).Replace("/", "");
            WritePrivateProfileString("MainForm", "ZoomLevel_" + name, e.NewValue.ToString(), Addr_ini);
        }

        private void cefsharp_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            var browser = (CefSharp.Wpf.ChromiumWebBrowser)sender;
            // The work runs through the Dispatcher because the slider is a WPF control. Setting
            // slider.Value raises slider_ValueChanged, which writes the same value back to the INI
            // file.
            this.Dispatcher.Invoke(() =>
            {
                string name = browser.Address.Substring(browser.Address.LastIndexOf("/"), browser.Address.Length - browser.Address.LastIndexOf("/")).Replace("/", "");
                StringBuilder temp = new StringBuilder(255);
                // Pages without a saved value fall back to "0", the default zoom level.
                GetPrivateProfileString("MainForm", "ZoomLevel_" + name, "0", temp, 255, Addr_ini);
                double val = Convert.ToDouble(temp.ToString());
                browser.SetZoomLevel(val);
                slider.Value = val;
            }
            );
        }

        private void cefsharp_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
        }

        /// <summary>
        /// Stops the timer thread, closes the browser and shuts CEF down, then ends the process
        /// with Environment.Exit; any exception along the way is swallowed.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                timesThread.Abort();
                cefsharp.CloseDevTools();
                cefsharp.GetBrowser().CloseBrowser(true);
                cefsharp.Dispose();
                Cef.Shutdown();
                Environment.Exit(Environment.ExitCode);
            }
            catch
            {

            }
        }
        #endregion

        /// <summary>
        /// Suppresses the browser's right-click menu.
        /// </summary>
        public class MenuHandler : IContextMenuHandler
        {
            public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
            {
                // With every item removed, the default handling, chosen by returning false from
                // the methods below, has nothing to show.
                model.Clear();
            }

            public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
            {
                return false;
            }

            public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
            {
            }

            public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
            {
                return false;
            }
        }
    }
}
