/*
 * Loads docking-station entries from a JSON file into a static list, connects to each station
 * through AlraTia and then starts two timers. The constructor runs these three steps in that
 * order, so the connect pass sees the freshly loaded list. A 10-second timer refreshes AlraTia's
 * station data and raises UpdateStatusEvent on a background thread. A 10-minute timer reruns the
 * connect pass. SaveDockingListToFile writes that same static list back to disk.
 */
using DriveProBody.AlraTia;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.IO;
using static DockingApp.Helper;
using System.Windows;

namespace DockingApp
{
    public class Helper
    {
        // 宣告一個委派類型
        public delegate void UpdateStatusEventHandler();
        // 宣告一個事件變數
        public event UpdateStatusEventHandler UpdateStatusEvent;
        public delegate void UpdateServerStatusHandler();
        // 宣告一個事件變數
        public event UpdateServerStatusHandler UpdateServerEvent;
        /// <summary>
        /// Shared by all instances; each new Helper replaces it with a freshly loaded list.
        /// </summary>
        public static List<DockingInfoTable> dockingList = new List<DockingInfoTable>();

        /// <summary>
        /// Only SaveDockingListToFile takes this lock; loading reads the file without it.
        /// </summary>
        private static readonly object fileLock = new object();
        public Helper() {
            dockingList = LoadDockingListFromFile(global_var.DockingListFile);
            ConnectAllDockingStations();
			CheckStatus();
		}
        /// <summary>
        /// Returns an empty list when the file is absent; read or parse errors are written to the
        /// console and the empty list is still returned.
        /// </summary>
        public static List<DockingInfoTable> LoadDockingListFromFile(string filePath)
        {
            List<DockingInfoTable> o = new List<DockingInfoTable>();
            try
            {

                if (File.Exists(filePath))
                {
                    string json = File.ReadAllText(filePath);
                    o = JsonConvert.DeserializeObject<List<DockingInfoTable>>(json);
                }
                else
                {
                    // 檔案不存在，創建一個空的資料結構
                    o= new List<DockingInfoTable>();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("讀取檔案時發生錯誤: " + ex.Message);
            }
            return o;
        }

        public static void SaveDockingListToFile(string filePath)
        {
            lock (fileLock)
            {
                try
                {
                    // 將資料結構序列化成 JSON 字串
                    string json = JsonConvert.SerializeObject(dockingList, Newtonsoft.Json.Formatting.Indented);

                    // 將 JSON 字串寫入檔案
                    File.WriteAllText(filePath, json);

                    return;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("寫入檔案時發生錯誤: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on thread-pool threads, so the two handlers can run
        /// concurrently with each other and with the caller.
        /// </summary>
        public void CheckStatus()
        {
          
            // 檢查service，更新進度
            System.Timers.Timer myTimer = new System.Timers.Timer();
            myTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            myTimer.Interval = 10000;  // 10秒鐘
            myTimer.Enabled = true;
            // 檢查 DB，斷線重新連線
            System.Timers.Timer DockDBTimer = new System.Timers.Timer();
            DockDBTimer.Elapsed += new ElapsedEventHandler(OnDockDBEvent);
            DockDBTimer.Interval = 10 *60*1000;  // 10分鐘
            DockDBTimer.Enabled = true;
        }

        void OnDockDBEvent(Object source, ElapsedEventArgs e)
        {
			Helper.ConnectAllDockingStations();
		}
        /// <summary>
        /// Entries are matched to live stations by IP; unmatched ones get a connect attempt, a
        /// failed attempt moves on to the next entry, and matched ones have their busy status
        /// reset.
        /// </summary>
        public static void ConnectAllDockingStations()
        {
			foreach (DockingInfoTable docking in dockingList)
			{
				DPD6N result = AlraTia.DPD6Ns.FirstOrDefault(x => x.DockInfo.DockingIP == docking.IP);
				if (result == null)
				{
					if (!AlraTia.Connect(docking.IP))
					{
						continue;
					}
				}
				else
				{
					result.ResetBusyStatus();
				}
			}
		}
        void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
			// Refresh errors are swallowed so the status event below still fires on every tick.
			try
			{
				AlraTia.RefreshDPD6Ns();
			}
			catch (Exception ef)
			{

			}
           
            GetDockingNumber();
            Console.WriteLine(AlraTia.DPD6Ns[0].DPBs[0]);
        }
     
        void GetDockingNumber()
        {
            // Subscribers run on this new thread, not the timer or UI thread; being a background
            // thread, it does not keep the process alive.
            var promt_thread = new Thread(() =>
            {
                Thread.CurrentThread.IsBackground = true;
                UpdateStatusEvent();
				return;
            });

            promt_thread.Start();
        }
	}
}
