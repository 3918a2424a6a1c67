/*
 * Keeps the player's options in the static data record and stores them as a small binary file in a
 * storage container. CreateSaveDataObject has to run first: it keeps the Game and, through the
 * private constructor, fills data with defaults. Load and Save ask the player to pick a storage
 * device when none is connected and continue in LoadResult or SaveResult once the selector
 * returns. With a connected device they go straight to InternalLoad or InternalSave, which show a
 * "please wait" message box while they block on opening the container. IsLoading, IsLoaded and
 * WasCancelled report progress to the rest of the game.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace PenaltyShootout
{
    class SaveData
    {
        #region Static Info
        /// <summary>
        /// Name of the options file inside the "PenaltyShootout" container.
        /// </summary>
        const string OptionsSave = "options.sav";
        static SaveData Instance;
        static Game Game;
        static bool loaded = false;
        /// <summary>
        /// True when the last device selector returned no device.
        /// </summary>
        static bool cancelled = false;
        /// <summary>
        /// Set when a load starts. It is cleared on every path that ends one: a selector that
        /// throws, no valid device, or InternalLoad finishing either way.
        /// </summary>
        static bool loading = false;
        static StorageDevice storage = null;
        static IAsyncResult result;

        /// <summary>
        /// On disk the fields take 8 bytes: unlockedLevel as a 4-byte uint, then musicOn, soundOn,
        /// rumbleOn and showHelp at one byte each. The order differs from the declaration order
        /// here.
        /// </summary>
        public struct Data
        {
            // Options
            public uint unlockedLevel;
            public bool soundOn;
            public bool musicOn;
            public bool rumbleOn;
            public bool showHelp;

            public void SetDefaultSettings()
            {
                unlockedLevel = 1;
                soundOn = true;
                musicOn = true;
                rumbleOn = true;
                showHelp = true;
            }
        }
        public static Data data;
        #endregion

        #region spaghetti
        /// <summary>
        /// Must be called before Load or Save, because InternalLoad and InternalSave add their
        /// message box to Game.Components.
        /// </summary>
        public static void CreateSaveDataObject(Game game)
        {
            Instance = new SaveData();
            Game = game;
        }

        public static bool IsLoaded { get { return loaded; } }
        public static bool WasCancelled { get { return cancelled; } }
        public static bool IsLoading { get { return loading; } }

        // Send message ot game
        private static GameMessageBox saveDataInfobox;

        #endregion

        #region Construction

        /// <summary>
        /// The constructor writes the static data field, so each call resets every option to its
        /// default.
        /// </summary>
        private SaveData()
        {
            data = new Data();
            data.SetDefaultSettings();
        }

        #endregion

        #region Functions

        /// <summary>
        /// IsConnected is checked on every call. A device that was unplugged after being chosen
        /// makes Load or Save show the selector again.
        /// </summary>
        private static bool IsStorageValid()
        {
            return (storage != null && storage.IsConnected);
        }

        /// <summary>
        /// While the guide is visible this returns at once and leaves loading false. Otherwise the
        /// selector runs asynchronously and the load finishes later in LoadResult.
        /// </summary>
        public static void Load()
        {
            if (!IsStorageValid())
            {
                // Don't do anything if the guide is up!
                if (Guide.IsVisible)
                    return;

                object state = "Getting load device";
                try
                {
                    loading = true;
                    if (!Guide.IsVisible)
                        StorageDevice.BeginShowSelector(LoadResult, state);
                }
                catch
                {
                    loading = false;
                }
            }
            else
            {
                InternalLoad();
            }
        }

        public static void Save()
        {
            if (!IsStorageValid())
            {
                // Don't do anything if the guide is up!
                if (Guide.IsVisible)
                    return;

                object state = "Getting save device";
                if (!Guide.IsVisible)
                    StorageDevice.BeginShowSelector(SaveResult, state);
            }
            else
            {
                InternalSave();
            }
        }

        /// <summary>
        /// Runs as the selector callback. A null device sets cancelled, and nothing is written.
        /// </summary>
        private static void SaveResult(IAsyncResult result)
        {
            storage = StorageDevice.EndShowSelector(result);
            cancelled = (storage == null);

            if (IsStorageValid())
            {
                InternalSave();
            }
        }

        /// <summary>
        /// Unlike SaveResult, this clears loading when no device was chosen, because InternalLoad
        /// is not reached to clear it.
        /// </summary>
        private static void LoadResult(IAsyncResult result)
        {
            storage = StorageDevice.EndShowSelector(result);
            cancelled = (storage == null);

            if (IsStorageValid())
            {
                InternalLoad();
            }
            else
            {
                loading = false;
            }
        }

        /// <summary>
        /// Waits on the handle so that opening the container blocks the calling thread and returns
        /// a ready container.
        /// </summary>
        private static StorageContainer OpenContainer(StorageDevice storageDevice, string saveGameName)
        {
            IAsyncResult result = storageDevice.BeginOpenContainer(saveGameName, null, null);

            // Wait for the WaitHandle to become signalled.
            result.AsyncWaitHandle.WaitOne();
            StorageContainer container = storageDevice.EndOpenContainer(result);

            // Close the wait handle.
            result.AsyncWaitHandle.Close();
            return container;
        }

        /// <summary>
        /// If the file is missing, data keeps its current values, defaults or earlier ones, and the
        /// load still counts as done.
        /// </summary>
        private static void InternalLoad()
        {
            // The null check keeps a second box from being added while one is already shown.
            if (saveDataInfobox == null)
            {
                Game.Components.Add(saveDataInfobox = new GameMessageBox(Game, GameMessageBox.MessageBoxTitle.None, null,
                        "loading - please wait", false, false));
            }

            try
            {
                using(StorageContainer container = OpenContainer(storage, "PenaltyShootout"))
                {
                    string filename = OptionsSave;
                    if (container.FileExists(filename))
                    {
                        using(Stream stream = container.OpenFile(filename, FileMode.Open))
                        {
                            using (BinaryReader binaryReader = new BinaryReader(stream))
                            {
                                // The reads must match InternalSave's writes field for field: a
                                // uint, then music, sound, rumble and help.
                                data.unlockedLevel = binaryReader.ReadUInt32();
                                data.musicOn = binaryReader.ReadBoolean();
                                data.soundOn = binaryReader.ReadBoolean();
                                data.rumbleOn = binaryReader.ReadBoolean();
                                data.showHelp = binaryReader.ReadBoolean();
                                binaryReader.Close();
                            }
                            stream.Close();

                            if (data.unlockedLevel > 1)
                                data.unlockedLevel = 1;
                        }
                    }

                    loading = false;
                    loaded = true;
                }
            }
            catch (Exception)
            {
                // A container or options file that can't be read leaves the options as they are, as no file does
                loading = false;
                loaded = true;
            }

            // The box is finished and the reference dropped, so the next load or save creates a
            // fresh one.
            if (Game.Components.Contains(saveDataInfobox))
            {
                saveDataInfobox.FinishDisplaying();
                saveDataInfobox = null;
            }
        }

        /// <summary>
        /// FileMode.Create replaces any earlier file. Exceptions are swallowed, so callers get no
        /// sign that a save failed, and the loading and loaded flags are left unchanged.
        /// </summary>
        private static void InternalSave()
        {
            if (saveDataInfobox == null)
            {
                Game.Components.Add(saveDataInfobox = new GameMessageBox(Game, GameMessageBox.MessageBoxTitle.None, null, "saving - please wait", false, false));
            }
            try
            {
                using (StorageContainer container = OpenContainer(storage, "PenaltyShootout"))
                {
                    // Save options
                    string filename = OptionsSave;
                    using (Stream stream = container.OpenFile(filename, FileMode.Create))
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(stream))
                        {
                            binaryWriter.Write(data.unlockedLevel);
                            binaryWriter.Write(data.musicOn);
                            binaryWriter.Write(data.soundOn);
                            binaryWriter.Write(data.rumbleOn);
                            binaryWriter.Write(data.showHelp);

                            binaryWriter.Close();
                        }

                        stream.Close();
                    }
                }
            }
            catch (Exception)
            {
            }

            if (Game.Components.Contains(saveDataInfobox))
            {
                saveDataInfobox.FinishDisplaying();
                saveDataInfobox = null;
            }
        }
        #endregion
    }
}
