/*
 * Queues save-file work and runs each job on its own thread. Callers add jobs through
 * StorageJobMgr.AddJob. Each Update call copies the front job and starts it with Work. The thread
 * waits until texture loading ends, then runs Process under the shared jobSemaphore lock. Process
 * reads the ten character slot files and their optional randomizer companions into a save list,
 * writes or blanks one slot, or writes config. StorageJobMgr.Init must run first: it creates the
 * queue and the lock and moves saves from the old folder to the per-user one.
 */
using Microsoft.Xna.Framework;
using Common.gamestate;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.menu;
using ProjectTower.player;
using ProjectTower.player.dialog.levels;
using ProjectTower.storage;
using ProjectTower.texturesheet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Text;
using System.Threading;
namespace ProjectTower.storage
{

    public class StorageJob
    {

        /// <summary>
        /// The resolved folder is cached once in OSSaveDir when the type initializes. The old
        /// relative folder is used only by MigrateSaves.
        /// </summary>
        private static string GetSaveDir()
        {
            return GetNewSaveDir();
        }

        private static string GetOldSaveDir()
        {
            return "./savedata";
        }

        private static string GetNewSaveDir()
        {
            // The folder is resolved against the user's Personal folder, so each user account has
            // its own saves.
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Salt and Sanctuary/savedata");
        }

        public static readonly string OSSaveDir = GetSaveDir();

        public int job;
        public int playerIdx;
        public int dataIdx;
        /// <summary>
        /// These are new objects filled through CopyFrom in Init or the copy constructor, so the
        /// job holds its own instances rather than the caller's.
        /// </summary>
        private Player storagePlayer;
        private CharEquipment storageCharEquipment;

        /// <summary>
        /// The worker thread sets this to true after Process returns and a 100 ms pause. Init and
        /// the copy constructor reset it to false.
        /// </summary>
        public bool workComplete;

        /// <summary>
        /// StorageJobMgr.Update builds the running job with this constructor before starting its
        /// thread, so the queued object and the running one are separate, each with new player and
        /// equipment objects.
        /// </summary>
        public StorageJob(StorageJob copyJob)
        {
            if (copyJob.storageCharEquipment != null)
            {
                storageCharEquipment = new CharEquipment(null);
                storageCharEquipment.CopyFrom(copyJob.storageCharEquipment);
            }
            if (copyJob.storagePlayer != null)
            {
                storagePlayer = new Player(copyJob.storagePlayer.ID);
                storagePlayer.CopyFrom(copyJob.storagePlayer, copyID: true);
            }
            workComplete = false;
            job = copyJob.job;
            playerIdx = copyJob.playerIdx;
            dataIdx = copyJob.dataIdx;
        }

        /// <summary>
        /// These ids are stored in job and switched on in Process. Only JOB_WRITE_CHAR_SAVE is
        /// checked in Init for a player and equipment.
        /// </summary>
        public const int JOB_WRITE_CHAR_SAVE = 0;
        public const int JOB_WRITE_CONFIG  = 1;
        public const int JOB_READ_CHAR_SAVE = 2;
        public const int JOB_READ_CONFIG = 3;
        public const int JOB_WRITE_DELETE_CHAR = 4;
        public const int JOB_READ_HIRE_MENU = 5;

        public StorageJob(int job, int playerIdx, int dataIdx)
        {
            Init(job, playerIdx, dataIdx, null, null);
        }

        public StorageJob(int job, int playerIdx, int dataIdx, Player player, CharEquipment storageCharEquipment)
        {
            Init(job, playerIdx, dataIdx, player, storageCharEquipment);
        }

        /// <summary>
        /// Fields left from an earlier Init are cleared when null is passed, so re-initializing an
        /// instance never carries an old player or equipment into a new job.
        /// </summary>
        public void Init(int job, int playerIdx, int dataIdx, Player player, CharEquipment storageCharEquipment)
        {
            workComplete = false;
            this.job = job;
            this.playerIdx = playerIdx;
            this.dataIdx = dataIdx;
            if (player != null)
            {
                storagePlayer = new Player(player.ID);
                storagePlayer.CopyFrom(player, copyID: true);
            }
            else if (storagePlayer != null)
            {
                storagePlayer = null;
            }
            if (storageCharEquipment != null)
            {
                this.storageCharEquipment = new CharEquipment(null);
                this.storageCharEquipment.CopyFrom(storageCharEquipment);
            }
            else if (this.storageCharEquipment != null)
            {
                this.storageCharEquipment = null;
            }
            // Process writes storagePlayer together with storageCharEquipment for this job. A
            // missing object is only reported here, and Init still returns normally.
            if (job == JOB_WRITE_CHAR_SAVE)
            {
                if (storagePlayer == null || storageCharEquipment == null)
                {
                    GameConsole.WriteLine("Fatal write error: player and equipment must not be null.");
                }
            }
        }

        public void Work()
        {
            // Each call starts a new thread and returns at once. Completion shows up later through
            // workComplete and StorageJobMgr.busy.
            Thread thread = new Thread(ThreadedWork);
            thread.Start();
        }

        private void ThreadedWork()
        {
            GameConsole.WriteLine("Starting work thread for P[" + playerIdx + "]: " + job + ": " + dataIdx + "...");
            GameLog.WriteLog("Starting work thread for P[" + playerIdx + "]: " + job + ": " + dataIdx + "...");
            // Polls with a random 10 to 100 ms sleep until texture loading ends, so no storage
            // work overlaps it.
            while (Textures.loading)
            {
                Thread.Sleep(Rand.GetRandomInt(10, 100));
            }
            StorageJobMgr.jobWorking = true;
            // Waits for the lock so Process always runs; the job is then marked complete below and
            // busy is cleared.
            Monitor.Enter(StorageJobMgr.jobSemaphore);
            {
                try
                {
                    Process();
                }
                finally
                {
                    Monitor.Exit(StorageJobMgr.jobSemaphore);
                }
            }
            // The flags are set after the lock is released and a 100 ms pause. busy and jobWorking
            // are shared by every job, so whichever thread finishes last clears them.
            Thread.Sleep(100);
            workComplete = true;
            StorageJobMgr.busy = false;
            StorageJobMgr.jobWorking = false;
            GameConsole.WriteLine("Finished work thread for P[" + playerIdx + "]: " + job + ": " + dataIdx + ".");
            GameLog.WriteLog("Finished work thread for P[" + playerIdx + "]: " + job + ": " + dataIdx + ".");
        }

        /// <summary>
        /// Runs on the calling thread; ThreadedWork calls it while holding jobSemaphore.
        /// JOB_READ_CONFIG has no case, so it falls to default and, like unknown ids, does nothing.
        /// </summary>
        public void Process()
        {
            switch (job)
            {
                default:
                    break;
                case JOB_WRITE_CONFIG:
                    {
                       ConfigMgr.WriteData();
                        break;
                    }
                case JOB_READ_CHAR_SAVE:
                case JOB_READ_HIRE_MENU:
                    {
                        if (!Directory.Exists(OSSaveDir))
                        {
                            Directory.CreateDirectory(OSSaveDir);
                        }
                        DirectoryInfo directoryInfo = new DirectoryInfo(OSSaveDir);
                        FileInfo[] files = directoryInfo.GetFiles("*.slv");
                        // Slots 0 to 9 are matched by exact file name against
                        // CharSaveList.saveName. A slot with no matching file keeps whatever the
                        // list already held.
                        for (int i = 0; i < 10; i++)
                        {
                            FileInfo[] array = files;
                            foreach (FileInfo fileInfo in array)
                            {
                                if (Path.GetFileName(fileInfo.FullName) == CharSaveList.saveName[i])
                                {
                                    BinaryReader binaryReader = new BinaryReader(File.OpenRead(Path.Combine(OSSaveDir, CharSaveList.saveName[i])));
                                    BinaryReader binaryReader2 = null;
                                    if (File.Exists(Path.Combine(OSSaveDir, CharSaveList.randName[i])))
                                    {
                                        binaryReader2 = new BinaryReader(File.OpenRead(Path.Combine(OSSaveDir, CharSaveList.randName[i])));
                                    }
                                    // Waits at most 1000 ms for the save-list lock. If the lock is
                                    // not obtained, the slot is skipped, but both readers are
                                    // still closed below. The hire-menu read takes this same
                                    // Game1.charSaveList lock even though it fills a different
                                    // list.
                                    if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
                                    {
                                        try
                                        {
                                            if (job == JOB_READ_CHAR_SAVE)
                                            {
                                                // The first Int32 is a format marker. 29 means a
                                                // full character follows. Any other value, such as
                                                // the 0 written on delete, replaces the slot with a
                                                // new empty CharSaveChar.
                                                if (binaryReader.ReadInt32() != 29)
                                                {
                                                    Game1.charSaveList.charSaveChar[i] = new CharSaveChar(i);
                                                }
                                                else
                                                {
                                                    Game1.charSaveList.charSaveChar[i].Read(binaryReader);
                                                    if (binaryReader2 != null)
                                                    {
                                                        Game1.charSaveList.charSaveChar[i].ReadRandomizerExtension(binaryReader2);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Menu level 19 is cast to HireMenu, and that menu's
                                                // own CharSaveList receives the slots instead of the
                                                // global list.
                                                CharSaveList charSaveList = ((HireMenu)(object)PlayerMgr.GetMainPlayer().dialog.menuMgr.menuLevel[19]).charSaveList;
                                                if (binaryReader.ReadInt32() != 29)
                                                {
                                                    charSaveList.charSaveChar[i] = new CharSaveChar(i);
                                                }
                                                else
                                                {
                                                    charSaveList.charSaveChar[i].Read(binaryReader);
                                                    if (binaryReader2 != null)
                                                    {
                                                        charSaveList.charSaveChar[i].ReadRandomizerExtension(binaryReader2);
                                                    }
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                                        }
                                    }
                                    binaryReader.Close();
                                    if (binaryReader2 != null)
                                    {
                                        binaryReader2.Close();
                                    }
                                }
                            }
                        }
                        // After a reload in game state 0 or 2, with the main player's menu at
                        // level 0 or 1, menu level 1 preselects entry 1 when any save exists and
                        // entry 0 otherwise.
                        if (job == JOB_READ_CHAR_SAVE)
                        {
                            int gameState = GameStateManager.gameState;
                            if (gameState == 0 || gameState == 2)
                            {
                                Player mainPlayer = PlayerMgr.GetMainPlayer();
                                int curLev = mainPlayer.menuMgr.curLev;
                                if (curLev == 0 || curLev == 1)
                                {
                                    if (Game1.charSaveList.HasSaves())
                                    {
                                        mainPlayer.menuMgr.menuLevel[1].selected = 1;
                                    }
                                    else
                                    {
                                        mainPlayer.menuMgr.menuLevel[1].selected = 0;
                                    }
                                }
                            }
                        }
                        break;
                    }
                case JOB_WRITE_CHAR_SAVE:
                case JOB_WRITE_DELETE_CHAR:
                    {
                        bool isDelete = job == JOB_WRITE_DELETE_CHAR;
                        GameStateManager.Saving();
                        if (!Directory.Exists(OSSaveDir))
                        {
                            Directory.CreateDirectory(OSSaveDir);
                        }
                        // dataIdx picks the slot's file name. OpenOrCreate with Write access does
                        // not truncate, so an existing file is written from its start and any
                        // bytes past the new data remain.
                        BinaryWriter binaryWriter = new BinaryWriter(File.Open(Path.Combine(OSSaveDir, CharSaveList.saveName[dataIdx]), FileMode.OpenOrCreate, FileAccess.Write));
                        bool randExists = File.Exists(Path.Combine(OSSaveDir, CharSaveList.randName[dataIdx]));
                        BinaryWriter binaryWriter2 = null;
                        // The randomizer file is opened only for a randomized player when no such
                        // file exists yet, so an existing companion file is left as it was.
                        if (storagePlayer != null && storagePlayer.IsRandomized() && !randExists)
                        {
                            binaryWriter2 = new BinaryWriter(File.Open(Path.Combine(OSSaveDir, CharSaveList.randName[dataIdx]), FileMode.OpenOrCreate, FileAccess.Write));
                        }
                        if (isDelete)
                        {
                            // Writing only the 0 marker is enough to empty the slot, because the
                            // read path rebuilds any slot whose marker is not 29. A randomizer
                            // file, if present, is removed.
                            binaryWriter.Write(0);
                            if (randExists)
                            {
                                File.Delete(Path.Combine(OSSaveDir, CharSaveList.randName[dataIdx]));
                            }
                        }
                        else
                        {
                            // 29 is the marker the read path checks before it calls Read.
                            binaryWriter.Write(29);
                            storagePlayer.Write(binaryWriter, storageCharEquipment);
                            if (binaryWriter2 != null)
                            {
                                storagePlayer.WriteRandomizerExt(binaryWriter2);
                            }
                        }
                        binaryWriter.Close();
                        if (binaryWriter2 != null)
                        {
                            binaryWriter2.Close();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Copies *.slv saves from the old relative folder to the per-user folder, on Windows NT
        /// platforms only. ConfigMgr.migrated = 1 records that the step has run, whether or not
        /// anything was copied, so later calls return early.
        /// </summary>
        public static void MigrateSaves()
        {
            if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

             bool bMigrateSkip=false;

             if (ConfigMgr.migrated == 1)
             {
                 return;
             }

             // we're not migrating if there isn't any files to migrage
             if (!System.IO.Directory.Exists(GetOldSaveDir()))
             {
                 bMigrateSkip = true;
             }
             if (System.IO.Directory.Exists(GetOldSaveDir()))
             {
                 System.IO.DirectoryInfo oldSaveDir = new DirectoryInfo(GetOldSaveDir());

                 if (oldSaveDir.GetFiles("*.slv").Length < 1)
                 {
                     bMigrateSkip = true;
                 }
             }
             // Saves already present in the new folder also cause a skip, so existing saves there
             // are never replaced, and CopyTo below, which fails on an existing name, never meets
             // one.
             if (System.IO.Directory.Exists(GetNewSaveDir()))
             {
               System.IO.DirectoryInfo newSaveDir = new DirectoryInfo(GetNewSaveDir());

                 if (newSaveDir.GetFiles("*.slv").Length > 0)
                 {
                     bMigrateSkip = true;
                 }
             }

             if (bMigrateSkip)
             {


                 // A skip still marks the config as migrated and writes it, so these folder checks
                 // are not repeated.
                 GameLog.Init("Migration skipped.");

                 ConfigMgr.migrated = 1;
                 ConfigMgr.Write();
                 return;
             }

             // so we migrate old saves, copy to new folder
             GameLog.Init("Save Migration in process...");
             System.IO.Directory.CreateDirectory(GetNewSaveDir());

            


             // The old folder was found earlier in this call; otherwise the skip branch would have
             // returned.
             if (System.IO.Directory.Exists(GetOldSaveDir()))
             { 
                    System.IO.DirectoryInfo oldSaveDir = new DirectoryInfo(GetOldSaveDir());

           
                 FileInfo[] files =  oldSaveDir.GetFiles("*.slv");

                 // copy each file over to the new folder
                 foreach (FileInfo f in files)
                 {
                     f.CopyTo(System.IO.Path.Combine(GetNewSaveDir(), f.Name));
                 }

                 ConfigMgr.migrated = 1;
                 ConfigMgr.Write();

                 GameLog.Init("Save Migration::Complete");
                 // Logs how many .slv files were found and copied.
                 GameLog.Init("Migrated Count::" + files?.Length);
             }


        }

    }

    /// <summary>
    /// Static first-in, first-out queue of pending jobs plus flags that the worker threads set.
    /// Init must be called before AddJob, Update or GetJobCount, because the list and the lock
    /// object are created there.
    /// </summary>
    public class StorageJobMgr
    {
        static public float TIME_OUT_MAX = 2.0f;

        static private List<StorageJob> storageJob;
        static public bool busy;
        static public bool jobWorking;
        /// <summary>
        /// Id of the job most recently started by Update.
        /// </summary>
        static public int topJob;
        static public float timeOut;
        public const int TIMEOUT_TICKS = 1000;
        /// <summary>
        /// Serves only as the lock object for Monitor in ThreadedWork, so the job threads run
        /// Process one at a time.
        /// </summary>
        static public StringBuilder jobSemaphore;
        const bool THREADED = true;

        static public void Init()
        {
            jobSemaphore = new StringBuilder("semaphore");
            storageJob = new List<StorageJob>();

            StorageJob.MigrateSaves();
        }

        static public void AddJob(int job, int playerIdx, int dataIdx, Player player, CharEquipment charEquipment)
        {
            StorageJob storageJob = new StorageJob(job, playerIdx, dataIdx, player, charEquipment);
            StorageJobMgr.storageJob.Add(storageJob);
        }

        static public void AddJob(int job, int playerIdx, int dataIdx)
        {
            StorageJob storageJob = new StorageJob(job, playerIdx, dataIdx);
            StorageJobMgr.storageJob.Add(storageJob);
        }

        /// <summary>
        /// Queues with dataIdx -1, for jobs that never index a single save slot, such as the read
        /// and config jobs.
        /// </summary>
        static public void AddJob(int job, int playerIdx)
        {
            StorageJob storageJob = new StorageJob(job, playerIdx, -1);
            StorageJobMgr.storageJob.Add(storageJob);
        }

        /// <summary>
        /// Meant to be called once per frame. It counts timeOut down, starts at most one queued job
        /// and writes a pending config change. busy is not checked before starting, so a new job
        /// thread can start while an earlier one still runs; jobSemaphore keeps their Process calls
        /// apart.
        /// </summary>
        static public void Update(float frameTime)
        {
            if (timeOut > 0f)
            {
                timeOut -= frameTime;
            }
            if (storageJob.Count > 0)
            {
                topJob = StorageJobMgr.storageJob[0].job;
                busy = true;
                StorageJob storageJob = new StorageJob(StorageJobMgr.storageJob[0]);
                StorageJobMgr.storageJob.RemoveAt(0);
                storageJob.Work();
            }
            // A set newConfig flag is cleared and the config written on the calling thread,
            // outside the job queue.
            if (ConfigMgr.newConfig)
            {
                ConfigMgr.newConfig = false;
                ConfigMgr.Write();
            }
        }

        static public int GetJobCount()
        {
            return storageJob.Count;
        }
    }
}
