/*
 * Runs an in-game debug console drawn with Unity's immediate-mode GUI. Awake subscribes HandleLog
 * to Unity's threaded log callback and fills a name-to-Command dictionary with built-in commands.
 * Log prefixes each message with the calling class name and pushes it into a queue capped at 2000
 * entries, which OnGUI reads as a snapshot; both sides lock that queue because logging can come
 * from other threads. While visible and closed, only a "~" button is drawn. Once opened,
 * ConsoleWindow draws the log and input field, and ProcessKeyboard handles submission, history,
 * scrolling and completion, sending typed lines through ExecuteCommand to the matching handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Dramevio.Core
{
	/// <summary>
	/// One stored console line: the already prefixed text and the Unity log type that picks its
	/// colour.
	/// </summary>
	public class LogElement
	{
		public string Message;
		public LogType type;
	}
	
	[RequireComponent(typeof(FPS))]
	public class Console : MonoBehaviour
	{
		/// <summary>
		/// Log lines shared between the log callback thread and OnGUI; every access locks on this
		/// queue.
		/// </summary>
		private readonly Queue<LogElement> _output = new Queue<LogElement>();
		/// <summary>
		/// Submitted lines, oldest first, never holding the same line twice in a row.
		/// </summary>
		private readonly List<string> _commandHistory = new List<string>();
		private readonly Dictionary<string, Command> _registeredCommands = new Dictionary<string, Command>();
		private TouchScreenKeyboard _mobileKeyboard = null;
		private string _command = string.Empty;
		private Vector2 _scrollPosition;
		private const int MAX_SYMBOLS_PER_LINE = 80;
		/// <summary>
		/// Index into _commandHistory for Up/Down recall; a value equal to Count means the empty
		/// line past the newest entry.
		/// </summary>
		private int _commandHistoryAnchor;
		/// <summary>
		/// Set when recall or completion replaces _command, and consumed by MoveCursorToEndOfLine
		/// during the next ConsoleWindow draw.
		/// </summary>
		private bool _needMoveToEndOfLineMNeedMoveToEndOfLine;
		/// <summary>
		/// When true, HandleLog appends Unity's stack trace to every message whose type is not Log.
		/// </summary>
		private bool _needStackTrace = true;
		private bool _opened;

		public bool Visible { get; private set; }

		private float _inch; //inches
		private float _buttonSize; //inch
		private float _textEditHeight; //inch
		private float _textEditOsffset; //inch
		private float _fontSize;

		private void Awake ()
		{
			// The threaded callback can fire on worker threads, which is why _output is always
			// locked.
			Application.logMessageReceivedThreaded += HandleLog;
			// "ver" and "version" share one handler, so two dictionary entries point at the same
			// method.
			RegisterCommand("clr", CommandClr);
			RegisterCommand("help", CommandHelp);
			RegisterCommand("ver", CommandShowVersion);
			RegisterCommand("version", CommandShowVersion);
			RegisterCommand("fps", CommandShowFps);
			RegisterCommand("setfps", CommandSetTargetFps);
			RegisterCommand("vsync", CommandShowVSync);
			RegisterCommand("setvsync", CommandSetVSync);
			RegisterCommand("resolution", CommandGetResolution);
			RegisterCommand("aspect", CommandGetAspectRatio);
			RegisterCommand("del", CommandClearSavedData);

			// Sizes follow screen dpi: at 320 dpi the button is about 106.7 px, the input field 80
			// px high and the font 32, while the offset is a fixed 10.
			_inch = Screen.dpi;
			_buttonSize = _inch / 3f;
			_textEditHeight = _inch / 4f;
			_textEditOsffset = 10;
			_fontSize = (int)_inch / 10f;
		}

		public void Show(bool value = true)
		{
			Visible = value;
		}

		public void Hide()
		{
			Show(false);
		}

		/// <summary>
		/// Opening sets the scroll position to float.MaxValue to push the view to its end, and
		/// creates a touch keyboard left inactive; closing discards the unsent line and deactivates
		/// that keyboard.
		/// </summary>
		public void Open(bool value = true)
		{
			_opened = value;

			if (!value)
			{
				_command = string.Empty;
				if (_mobileKeyboard != null)
					_mobileKeyboard.active = false;
			}
			else
			{
				_scrollPosition.y = float.MaxValue;
				_mobileKeyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false);
				_mobileKeyboard.active = false;
			}
		}

		public void Close()
		{
			Open(false);
		}

		/// <summary>
		/// The message is cut to 2000 chars before the prefix is added. Frame 1 of a new StackTrace
		/// is the method that called Log, and its class name becomes the prefix, as in "[Foo]
		/// text". The queue is then trimmed from the front down to 2000 entries.
		/// </summary>
		public void Log (string str, LogType logType)
		{
			if (str.Length > 2000)
				str = str.Substring(0, 2000);

			const int skipFrames = 1;
			var sf = new StackTrace().GetFrame(skipFrames);
			var sfMethod = sf.GetMethod();
			var type = sfMethod.ReflectedType;
			string className = type.Name;
			str = string.Format("[{0}] {1}", className, str);

			lock (_output)
			{
				_output.Enqueue(new LogElement { Message = str, type = logType});
				while (_output.Count > 2000)
					_output.Dequeue();
			}
		}

		/// <summary>
		/// Any type other than Log gets a newline and, when _needStackTrace is set, another newline
		/// plus the trace, so a warning "x" becomes "x\n\n" followed by the trace; plain logs pass
		/// through unchanged.
		/// </summary>
		public void HandleLog(string text, string notWorkingStackTrace, LogType logType)
		{
			string stackTrace = string.Empty;

			if (logType != LogType.Log)
			{
				if (_needStackTrace)
					stackTrace = "\n" + notWorkingStackTrace;
			}
			if (logType != LogType.Log)
				Log(text + "\n" + stackTrace, logType);
			else
				Log(text, logType);
		}

		public void Clear()
		{
			lock (_output)
				_output.Clear();
		}

		/// <summary>
		/// A one-finger drag while the console is open scrolls the log by the touch's vertical
		/// delta times dpi/6.
		/// </summary>
		private void Update()
		{
			if (Visible && _opened && Input.touchCount > 0)
			{
				Touch tc = Input.touches[0];
				if (tc.phase == TouchPhase.Moved)
				{
					_scrollPosition.y += tc.deltaPosition.y * _inch / 6;
				}
			}
		}

		/// <summary>
		/// Returns empty text, which ProcessKeyboard still logs as a blank result line.
		/// </summary>
		private string CommandClr(string[] commandParams)
		{
			lock (_output)
				_output.Clear();
			return string.Empty;
		}

		/// <summary>
		/// Lists names in the dictionary's enumeration order, one per line.
		/// </summary>
		private string CommandHelp(string[] commandParams)
		{
			string message = "Registered commands:\n";

			foreach (string command in _registeredCommands.Keys)
			{
				message += command + "\n";
			}

			return message;
		}

		/// <summary>
		/// Walks multipliers i from 1 to 256 over w/(w+h) and h/(w+h) until both products are
		/// within 0.005 of whole numbers. For 1920x1080 the ratios are 0.64 and 0.36, which first
		/// become whole at i = 25, giving "16:9". At i = 256 the rounded values are returned
		/// whatever they are.
		/// </summary>
		private string AspectToString(float w, float h)
		{
			float c = w + h;
			for (int i = 1; i <= 256; i++)
			{
				float x = i * 1.0f * w / c;
				float y = i * 1.0f * h / c;
				if (i == 256 || (Mathf.Abs(x - Mathf.Round(x)) <= 0.005 && Mathf.Abs(y - Mathf.Round(y)) <= 0.005))
				{
					return (((int)Mathf.Round(x)).ToString() + ':' + (int)Mathf.Round(y));
				}
			}
			return Camera.main.aspect.ToString();
		}

		private string CommandGetAspectRatio(string[] commandParams)
		{
			return string.Format("aspect ratio: {0}", AspectToString(Screen.width, Screen.height));
		}

		private string CommandShowVersion(string[] commandParams)
		{
			return string.Format("app version: {0}", AppSettings.Instance.APP_VERSION);
		}

		/// <summary>
		/// Flips the FPS overlay component this object requires and reports its new state.
		/// </summary>
		string CommandShowFps (string[] commandInput)
		{
			FPS fps = gameObject.GetComponent<FPS>();
			if (fps)
			{
				fps.enabled = !fps.enabled;
				return !fps.enabled ? "fps counter disabled" : "fps counter enabled";
			}

			return "Error: fps component not found";
		}

		/// <summary>
		/// Handlers receive the command name at index 0, so the number sits at index 1: "setfps 30"
		/// sets the target frame rate to 30, and any extra tokens are ignored.
		/// </summary>
		string CommandSetTargetFps(string[] commandInput)
		{
			int fpsTarget;
			if (commandInput.Length < 2 || !int.TryParse(commandInput[1], out fpsTarget))
			{
				return "Argument error";
			}

			Application.targetFrameRate = fpsTarget;
			return "Target FPS changed";
		}

		string CommandShowVSync(string[] commandInput)
		{
			return QualitySettings.vSyncCount != 0 ? "vsync enabled, sync count = " + QualitySettings.vSyncCount : "vsync disabled";
		}

		/// <summary>
		/// Needs exactly one argument. "on" or "1" sets a sync count of 1, "2" sets 2, and "off" or
		/// "0" disables vsync. Anything else, including "ON", is an argument error, because
		/// arguments are not lowercased.
		/// </summary>
		string CommandSetVSync(string[] commandInput)
		{
			if (commandInput.Length != 2)
			{
				return "Argument error";
			}

			string arg1 = commandInput[1];

			switch (arg1)
			{
				case "on":
				case "1":
					QualitySettings.vSyncCount = 1;
					return "vsync enabled, sync count = 1";
				case "2":
					QualitySettings.vSyncCount = 2;
					return "vsync enabled, sync count = 2";
				case "off":
				case "0":
					QualitySettings.vSyncCount = 0;
					return "vsync disabled";
			}

			return "Argument error";
		}

		string CommandGetResolution(string[] commandInput)
		{
			return Screen.width + " " + Screen.height;
		}

		string CommandClearSavedData(string[] arg1)
		{
			App.ClearCache(true);

			return "All saved data cleared";
		}

		/// <summary>
		/// Nothing is drawn while hidden. When closed, only the "~" button appears, at three
		/// quarters of the width and 20 px from the top.
		/// </summary>
		private void OnGUI()
		{
			if (Visible == false)
				return;
			
			if (_opened)
			{
				GUILayout.Window(0, new Rect(0, 0, Screen.width, Screen.height), ConsoleWindow, string.Empty);
				// Runs after the window on every OnGUI event, not only KeyDown.
				ProcessKeyboard();
			}
			else
				if (GUI.Button(new Rect((float)Screen.width * 3f / 4f - _buttonSize / 2f, 20f, _buttonSize, _buttonSize), "~"))
					Open(true);
		}

		private void ProcessKeyboard()
		{
			if (Event.current != null)
			{
				if (Event.current.keyCode == KeyCode.BackQuote)
				{
					// Hides and closes directly rather than through Close, so _command and the
					// touch keyboard keep their state.
					Visible = _opened = false;
					return;
				}
				
				// These scroll steps fire on any event carrying the arrow keyCode, while history
				// recall below reacts only to KeyDown.
				if (Event.current.keyCode == KeyCode.UpArrow)
				{
					_scrollPosition.y -= 5;
				}
				
				if (Event.current.keyCode == KeyCode.DownArrow)
				{
					_scrollPosition.y += 5;
				}

				// A line is submitted by Enter or keypad Enter on KeyDown, or by a touch keyboard
				// reporting Done with a non-empty line.
				if ((Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return) ||
				    (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.KeypadEnter) ||
				     _mobileKeyboard != null && _mobileKeyboard.status == TouchScreenKeyboard.Status.Done && _command.Length > 0)
				{
					_scrollPosition.y = float.MaxValue;

					if (_command != string.Empty)
					{
						Log(_command, LogType.Log);

						// Skips appending when the line equals the newest history entry, so
						// repeating a command does not duplicate it.
						if ((_commandHistory.Count == 0) || ((_commandHistory.Count > 0) && (_commandHistory[_commandHistory.Count - 1] != _command)))
							_commandHistory.Add(_command);

						string error = ExecuteCommand(_command);
						Log(error, LogType.Log);

						_command = string.Empty;
						
						// Resetting the anchor to Count makes the next Up recall this line.
						_commandHistoryAnchor = _commandHistory.Count;
					}
				}


				// With history [a, b] and anchor 2, Up gives b (anchor 1), Up again gives a
				// (anchor 0), and further Up stays on a. Down then gives b, and Down past the end
				// clears the line at anchor 2.
				if ((Event.current.type == EventType.KeyDown) && (Event.current.keyCode == KeyCode.UpArrow))
				{
					if (_commandHistoryAnchor > 0)
					{
						_commandHistoryAnchor--;
						_command = _commandHistory[_commandHistoryAnchor];
						NeedMoveCursorToEndOfLine();
					}
				}

				if ((Event.current.type == EventType.KeyDown) && (Event.current.keyCode == KeyCode.DownArrow))
				{
					_commandHistoryAnchor++;
					if (_commandHistoryAnchor >= _commandHistory.Count)
					{
						_commandHistoryAnchor = _commandHistory.Count;
						_command = string.Empty;
					}
					else
					{
						_command = _commandHistory[_commandHistoryAnchor];
					}
					NeedMoveCursorToEndOfLine();
				}


				// Tab, or a trailing '@' on the touch keyboard, completes the line to the first
				// name in dictionary order whose start matches the lowercased line, then adds a
				// space. An empty line matches the first name.
				if ((Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Tab) || IsNeedMobileTextHint())
				{
					foreach (string key in _registeredCommands.Keys)
					{
						if (String.Compare(key, 0, _command.ToLower(), 0, _command.Length) == 0)
						{
							_command = key + " ";
							if (_mobileKeyboard != null)
							{
								_mobileKeyboard.text = _command;
							}
							break;
						}
					}
					NeedMoveCursorToEndOfLine();
				}
			}
		}

		private void NeedMoveCursorToEndOfLine()
		{
			_needMoveToEndOfLineMNeedMoveToEndOfLine = true;
		}

		/// <summary>
		/// Called from ConsoleWindow after the TextField is drawn, so the focused control's
		/// TextEditor already holds the replaced text when the caret moves.
		/// </summary>
		private void MoveCursorToEndOfLine()
		{
			if (_needMoveToEndOfLineMNeedMoveToEndOfLine)
			{
				_needMoveToEndOfLineMNeedMoveToEndOfLine = false;
				TextEditor txtEditor = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
				if (txtEditor != null)
					txtEditor.MoveLineEnd();
			}
		}

		/// <summary>
		/// Treats a trailing '@' as the completion key on touch keyboards, stripping it from the
		/// keyboard text before returning true.
		/// </summary>
		private bool IsNeedMobileTextHint()
		{
			if (_mobileKeyboard != null && _mobileKeyboard.text.Length > 0)
			{
				var text = _mobileKeyboard.text;
				if (text[text.Length - 1] == '@')
				{
					//Remove last symbol
					_mobileKeyboard.text = text.Remove(text.Length - 1);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Splits on single spaces, so doubled spaces produce empty arguments. The first token is
		/// matched case-insensitively by scanning every key, and the handler receives the full
		/// token array including the name.
		/// </summary>
		private string ExecuteCommand(string commandString)
		{
			string[] splittedCommand = commandString.Split(' ');
			string userCommand = splittedCommand[0].ToLower();
			
			foreach (string command in _registeredCommands.Keys)
			{
				if (userCommand == command.ToLower())
				{
					return _registeredCommands[command].Handler(splittedCommand);
				}
			}

			return "command not found";
		}


		/// <summary>
		/// Protected so derived consoles can add commands; a repeated name makes Dictionary.Add
		/// throw.
		/// </summary>
		protected void RegisterCommand(string command, Func<string[], string> handler, string[] paramCandidates = null, bool multipleArgs = false)
		{
			var com = new Command();
			com.Handler = handler;
			com.ParamCandidates = paramCandidates;
			com.MultipleArgs = multipleArgs;
			_registeredCommands.Add(command, com);
		}

		private void ConsoleWindow(int windowID)
		{
			// The scroll area's height leaves room at the bottom for the input field.
			_scrollPosition = GUILayout.BeginScrollView(_scrollPosition, GUILayout.MaxWidth(Screen.width - _textEditOsffset), GUILayout.MaxHeight(Screen.height - _textEditHeight - _textEditOsffset * 4));
			
			LogElement[] logs;
			// Copies the queue under the lock so the drawing loop never holds it while other
			// threads log.
			lock (_output)
				logs = _output.ToArray();
			foreach (LogElement log in logs)
			{
				// GUI.color tints each label: red for errors and exceptions, magenta for asserts,
				// yellow for warnings, white otherwise.
				switch (log.type)
				{
					case LogType.Error:
						GUI.color = Color.red;
						break;
					case LogType.Assert:
						GUI.color = Color.magenta;
						break;
					case LogType.Warning:
						GUI.color = Color.yellow;
						break;
					case LogType.Log:
						GUI.color = Color.white;
						break;
					case LogType.Exception:
						GUI.color = Color.red;
						break;
					default:
						GUI.color = Color.white;
						break;
				}

				GUIStyle logText = new GUIStyle();
				logText.normal.textColor = Color.white;
				logText.fontSize = (int)_fontSize;

				string wrappedText = log.Message;

				
				// Inserts "\n" at indices 80, 160 and so on of the growing string while below the
				// original length, so a 200-char message gets two breaks.
				for (int i = MAX_SYMBOLS_PER_LINE; i < log.Message.Length; i += MAX_SYMBOLS_PER_LINE)
				{
					wrappedText = wrappedText.Insert(i, "\n");
				}
				GUILayout.Label(wrappedText, logText, GUILayout.MaxWidth(Screen.width - _textEditOsffset * 2));
			}
			GUILayout.EndScrollView();

			GUI.SetNextControlName("consoleInputField");
			{
				GUIStyle txt = new GUIStyle(GUI.skin.textField);
				txt.fontSize = (int)_fontSize;

				txt.normal.textColor = Color.white;
				string temp = GUI.TextField(new Rect(_textEditOsffset, Screen.height - _textEditHeight - _textEditOsffset, Screen.width - _textEditOsffset * 2, _textEditHeight), _command, txt);
				// Text typed into the field is taken unless an active touch keyboard reports done,
				// in which case _command keeps its value.
				if ((_mobileKeyboard == null) || (!_mobileKeyboard.active) || (!_mobileKeyboard.done))
				{
					_command = temp;
				}

				MoveCursorToEndOfLine();

				// Sits in the same spot as the "~" button, so one tap position both opens and
				// closes the console.
				if (GUI.Button(new Rect((float)Screen.width * 3f / 4f - _buttonSize / 2f, 20f, _buttonSize, _buttonSize), "x"))
				{
					Close();
				}
			}

		}
	}
}
