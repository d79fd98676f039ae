/*
 * Detects whether a supported input device is present by trying three sources in turn. The first
 * is a video capture device whose name contains a fixed string. The second is a HID device with a
 * fixed vendor and product ID pair. The third is a named memory-mapped region into which another
 * process has written a fixed marker. IsTelvarenDeviceAttached joins these checks with
 * short-circuit OR, so a later check runs only when the earlier ones return false. The
 * shared-memory check retries for about a second, and it hands the opened region from
 * CheckForSharedMemory to the reader through a static field.
 */
using System;
using System.Linq;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Threading;
using TELVAREN.VideoDev;
using HidSharp;
using log4net;

namespace TELVAREN.QUATELOR.ScratchPad
{
    public class ActivationUtil
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(ActivationUtil));
        public static bool ShowLicenseUI { get; set; }

        
        /// <summary>
        /// The local flag starts false and is never changed here, so the result comes from the
        /// three properties, evaluated left to right and stopping at the first true. Before any
        /// check it assigns VideoSource.Model, a static change that callers get even when nothing
        /// is attached.
        /// </summary>
        public static bool IsTelvarenDeviceAttached()
        {
            var isEyeRis = false;
            VideoSource.Model = DeviceModel.EyeRis;
            log.Debug("IsEyeRisConnected:" + isEyeRis);
            return isEyeRis || IsE1Connected || IsSparkTouchConnected || IsCompanionConnected;
        }

        /// <summary>
        /// Runs detection only for its side effects, the model assignment and the debug logging;
        /// the boolean result is discarded.
        /// </summary>
        public static void OpenLicenseCheck()
        {
            IsTelvarenDeviceAttached();
        }

        public static void OpenLicenseApp()
        {
        }

        /// <summary>
        /// Matches by substring, so any device whose name contains the string counts. The loop does
        /// not stop at a match, so every device name is logged; an enumeration failure is logged
        /// and gives false.
        /// </summary>
        public static bool IsE1Connected
        {
            get
            {
                var isE1Connected = false;
                try
                {
                    var deviceExplorer = new DeviceExplorer();
                    var myCameras = deviceExplorer.EnumerateAllDevices();
                    String strDeviceName = "Solvenex 3-D Visual Touch";

                    foreach (VideoDevice videoDevice in myCameras)
                    {
                        log.Debug("E1::Name:" + videoDevice.Name);
                        // The inner try means one device whose Name throws, for example a null
                        // name making Contains throw, is skipped without ending the scan of the
                        // others.
                        try
                        {
                            if (videoDevice != null && (videoDevice.Name.Contains(strDeviceName)))
                            {
                                isE1Connected = true;
                                log.Debug("E1::EyeRis connected...");
                            }
                        }
                        catch (Exception e)
                        {
                            log.Debug(e.Message);
                            log.Debug(e.StackTrace);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Debug(e.Message);
                    log.Debug(e.StackTrace);
                }
                log.Debug("E1::connected:"+ isE1Connected);
                return isE1Connected;
            }
        }

        /// <summary>
        /// Looks for an exact vendor and product ID pair among local HID devices and breaks at the
        /// first match; any exception is logged and gives false.
        /// </summary>
        public static bool IsSparkTouchConnected
        {
            get
            {
                bool result = false;
                try
                {
                    const int vendorId = 7531; /* 0x1D6B */
                    const int productId = 1; /* 0x0001 */
                    // Materialised into an array so the count can be logged before the scan.
                    var deviceList = DeviceList.Local.GetHidDevices().ToArray();
                    log.Debug("Hid::All Hid devices:" + deviceList.Length);
                    foreach (HidDevice device in deviceList)
                    {
                        log.Debug("HId::VenderId:" + device.VendorID + " ProductId:" + device.ProductID);
                        if (device.VendorID.Equals(vendorId)
                            && device.ProductID.Equals(productId))
                        {
                                log.Debug("Hid::Connected device");
                                result = true;
                                break;
                        }
                    }
                }
                catch(Exception e)
                {
                    log.Debug(e.Message);
                    log.Debug(e.StackTrace);
                }
                log.Debug("Hid::Connected:" + result);
                return result;
            }
        }

        /// <summary>
        /// CheckForSharedMemory opens the region by SHARED_MEM_KEY; SHARED_MEM_SIZE is how many
        /// bytes are read from it and then compared as text with SHARED_MEM_DATA.
        /// </summary>
        private static int SHARED_MEM_SIZE = 10;
        private static String SHARED_MEM_NAME = "TELVAREN_APP";
        private static String SHARED_MEM_KEY = "#TELVAREN#@!!";
        private static String SHARED_MEM_DATA = "SOLVENEX";
        /// <summary>
        /// The mapped file is disposed after every check, so no handle stays open between calls.
        /// The static field keeps the disposed object until the next successful OpenExisting
        /// replaces it. It stays null if no open has ever succeeded.
        /// </summary>
        private static bool IsCompanionConnected
        {
            get
            {
                bool connected = false;
                connected = CheckForCompanionConnected();

                if(SharedMemory != null)
                {
                    SharedMemory.Dispose();
                }
                log.Debug("IsCompanionConnected:" + connected);
                return connected;
            }
        }

        private static MemoryMappedFile SharedMemory;
        /// <summary>
        /// Makes at most five open attempts and sleeps 200 ms after each failure, so a missing
        /// region costs about 5 × 200 = 1000 ms. Once the region is open, the first SHARED_MEM_SIZE
        /// bytes of the view are decoded with the system default code page. The string comparison
        /// is ordinal over every decoded character. Exceptions from creating or reading the view
        /// are not caught here.
        /// </summary>
        private static bool CheckForCompanionConnected()
        {
            var i = 0;
            var result = false;
            
            while (!result && i<5)
            {
                if (CheckForSharedMemory())
                {
                    result = true;
                }
                else
                {
                    i++;
                    Thread.Sleep(200);
                }
            }
            if (result)
            {
                var theStream = SharedMemory.CreateViewStream();
                if (theStream == null)
                {
                    Console.WriteLine("shared memory not running");
                    return false;
                }
                byte[] bMessage = new byte[SHARED_MEM_SIZE];
                theStream.Read(bMessage, 0, SHARED_MEM_SIZE);
                var read_from_shm = System.Text.Encoding.Default.GetString(bMessage);
                Console.WriteLine("C#: Read from shm - " + read_from_shm);
                if (read_from_shm == SHARED_MEM_DATA)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// On success, stores the opened region in the shared static field, which
        /// CheckForCompanionConnected then reads. On failure, any exception, including a missing
        /// region, is logged as an error, the field keeps its previous value, and false is
        /// returned.
        /// </summary>
        public static bool CheckForSharedMemory()
        {
            try
            {
                SharedMemory = MemoryMappedFile.OpenExisting(SHARED_MEM_KEY);
                return true;
            }
            catch (Exception)
            {
                log.Error("Shared memory not created. Retrying to find");
            }
            return false;
        }
    }
}
