/*
 * Mirrors log messages into an on-screen text panel, coloring each line by log type and appending
 * stack traces for warnings and errors. Calls to Log are compiled in only when INTERNAL_DEBUG is
 * defined.
 */
using System;
using System.Text;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace DepricatedRetimed {
	public class LogOverlay : MonoBehaviour {
        public ScrollRect Console;
		public Text ConsoleText;
		public Canvas Canvas;
		public Scrollbar VerticalScrollbar;

        StringBuilder _writer = new StringBuilder();
        int _lastValueUpdate;

        public static LogOverlay Instance;

        /// <summary>
        /// The most recently enabled overlay becomes the shared instance.
        /// </summary>
        void OnEnable() {
            Instance = this;
        }

        [Conditional("INTERNAL_DEBUG")]
        public void Log(string condition, string stackTrace, LogType type) {
            string hex;

            if (type == LogType.Log)
                hex = "white";
            else if (type == LogType.Warning)
                hex = "yellow";
            else
                hex = "red";

            // All text is dropped once it reaches 10000 characters, which keeps the panel's string
            // bounded.
            if (_writer.Length >= 10000) {
                _writer.Clear();
            }

            _writer.AppendFormat("<color={0}>[{1}]</color> {2}\n", hex, type, condition);

            if (type != LogType.Log)
                _writer.Append(stackTrace);

            ConsoleText.text = _writer.ToString();
            _lastValueUpdate = Time.frameCount;
        }
    }
}
