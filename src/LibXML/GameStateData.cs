using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace LibXML
{
    /// <summary>
    /// The level layouts in Grid's string format ("type_gridIndex_timer_timerInit" joined by ':'),
    /// kept in an XML file: &lt;GameStateData&gt;&lt;Level number="8"&gt;...&lt;/Level&gt;&lt;/GameStateData&gt;.
    /// LoadData reads the saved copy under Application.persistentDataPath when there is one, else
    /// the file shipped beside the program (LibXML/GameStateData.xml); SaveData writes the saved copy.
    /// </summary>
    public class GameStateData
    {
        private const string FILE_NAME = "GameStateData.xml";

        private static GameStateData _instance;

        private readonly SortedDictionary<int, string> _levels = new SortedDictionary<int, string>();

        public static GameStateData instance {
            get {
                if (null == _instance) {
                    _instance = new GameStateData();
                }
                return _instance;
            }
        }

        public void LoadData() {
            string path = Path.Combine(Application.persistentDataPath, FILE_NAME);
            if (!File.Exists(path)) {
                path = Path.Combine(AppContext.BaseDirectory, "LibXML", FILE_NAME);
            }
            _levels.Clear();
            foreach (XElement e in XDocument.Load(path).Root.Elements("Level")) {
                _levels[(int) e.Attribute("number")] = e.Value.Trim();
            }
        }

        /// <summary>
        /// The stored layout of the level, or "" when there is none.
        /// </summary>
        public string GetLevelString(int level) {
            string s;
            return _levels.TryGetValue(level, out s) ? s : string.Empty;
        }

        /// <summary>
        /// Sets the level's layout, or removes the level when remove is true.
        /// </summary>
        public void ManageData(int level, string data, bool remove) {
            if (remove) {
                _levels.Remove(level);
                return;
            }
            _levels[level] = data;
        }

        public void SaveData() {
            XElement root = new XElement("GameStateData");
            foreach (KeyValuePair<int, string> kv in _levels) {
                root.Add(new XElement("Level", new XAttribute("number", kv.Key), kv.Value));
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(Path.Combine(Application.persistentDataPath, FILE_NAME));
        }
    }
}
