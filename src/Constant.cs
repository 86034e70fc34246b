/*
 * Groups the program's fixed values into nested classes: appSettings keys, fallback defaults,
 * window sizes, format strings, dialog captions, batch status codes, image paths and file-related
 * strings. Callers reference them as Constant.Group.Name. Because each value is a C# const, it is
 * compiled into the calling code. Logger, for example, reads its retention term through
 * ConfigKey.LogFileSaveTerm, falls back to Default.LogSaveTermDefault, and builds headers and
 * file-name dates with FormatString patterns.
 */
using System;
using System.Linq;


namespace PolygonEditor
{
    class Constant
    {
        /// <summary>
        /// 設定ファイルのキー
        /// </summary>
        public class ConfigKey
        {
            /// <summary>
            /// Each key string must match a key in the application's config file exactly, because
            /// ConfigurationManager.AppSettings.Get returns null for a key that is absent.
            /// </summary>
            public const string InputFilePath = "InputFilePath";
            public const string OutputFilePath = "OutputFilePath";
            public const string CleanedFileSuffix = "CleanedFileSuffix";
            public const string LogFileSaveTerm = "LogFileSaveTerm";
            public const string MaxViewerCount = "MaxViewerCount";
            public const string Tolerance = "Tolerance";               // 縮小率
            public const string SmoothOrNot = "SmoothOrNot";           // スムースをかけるかどうか
            public const string FillHoleOrNot = "FillHoleOrNot";       // ホールを塞ぐかどうか
            public const string RemoveOverlapOrNot = "RemoveOverlapOrNot";      // ポリゴンの重複を除去するかどうか
            public const string HowToRemove = "HowToRemove";                    // 除去
            public const string ShellNum = "ShellNum";                
            public const string FaceNum = "FaceNum";
        }

        /// <summary>
        /// デフォルト値
        /// </summary>
        public class Default
        {
            public const string Viewer = "view.exe"; // ビューア
            /// <summary>
            /// This value is a number of days: Logger.CleanLogFiles subtracts it from the current
            /// time when the configured term is missing or does not parse as a number.
            /// </summary>
            public const int LogSaveTermDefault = 5; // ログファイルの保存期間（デフォルト値）
            public const int MaxViewerCount = 5;     // 同時に起動出来るビューアの最大数
            /// <summary>
            /// Tolerance, ShellNum and FaceNum defaults are kept as strings, like the config values
            /// they back up, so callers can parse either one the same way.
            /// </summary>
            public const string Tolerance = "0.01";      // 縮小率 (150328)
            public const string ShellNum = "1";
            public const string FaceNum = "100";
        }

        /// <summary>
        /// UIのスタイル
        /// </summary>
        public class Style
        {
            /// <summary>
            /// Heights and width are WPF device-independent units; the information view has the
            /// same height expanded as collapsed, so only the cleaning view grows.
            /// </summary>
            public const double WINDOW_HEIGHT_EXPANDED_CLEAN = 665; // ウィンドウの高さ（経過タブ展開時・クリンニング）
            public const double WINDOW_HEIGHT_EXPANDED_INFORMATION = 380; // ウィンドウの高さ（経過タブ展開時・情報検出）
            public const double WINDOW_HEIGHT_COLLAPSED = 380; // ウィンドウの高さ（経過タブ収縮時)
            public const double WINDOW_WIDTH = 450; // ウィンドウの幅
        }

        /// <summary>
        /// フォーマット済み文字列
        /// </summary>
        public class FormatString
        {
            /// <summary>
            /// string.Format fills {0} and {1}, and the embedded CRLF puts the second value on its
            /// own line.
            /// </summary>
            public const string ViewerError = "ビューアが異常終了しました：{0} \r\n{1}";
            /// <summary>
            /// Filled with the current time formatted by LogHeaderDateStyle, giving a log line that
            /// starts with the square marker.
            /// </summary>
            public const string LogHeader = "■ {0}";
            public const string LogHeaderDateStyle = "yyyy/MM/dd HH:mm:ss";
            /// <summary>
            /// Joins three parts with slashes, for example 1, 2 and 3 give "1/2/3".
            /// </summary>
            public const string DateTimeFormatString = "{0}/{1}/{2}";
            public const string YearMonthDayStyle = "yyyy/MM/dd";
            /// <summary>
            /// CleanLogFiles parses the leading part of each log file name with this pattern, so
            /// log names written in any other form are never deleted.
            /// </summary>
            public const string LogFileStyle = "yyyyMMdd";
            public const string CleaningCheckParameter = "2ht5yOcLTF3hmhO7yfA9702comtYFlGu07/72wVGDPqQD7w2vvMYuXdhD3CzsJ9l905QFNE4hEbXQ9GniziJQg=="; // 通常版(2014/10/20)
            /// <summary>
            /// The option variant puts "/i" before the same two arguments that ViewerParameter
            /// passes without it.
            /// </summary>
            public const string ViewerParameterWithOption = "/i {0} {1}";    // adapted from java version (150721)
            public const string ViewerParameter = "{0} {1}"; 
        }

        /// <summary>
        /// ダイアログのキャプション
        /// </summary>
        public class DialogCaptions
        {
            public const string InputError = "InputError";
            public const string Error = "Error";
            public const string InvalidLicense = "InvalidLicense";
            public const string Information = "Information";
            public const string Confirm = "Confirm";
        }

        // Argument of "BatchStatus"
        public class BatchStatus
        {
            /// <summary>
            /// Zero marks a normal result and every other status code is negative.
            /// </summary>
            public const int NORMAL = 0;
            public const int ERROR = -9;
            public const int INPUT = -1;
            public const int WARNING = -2;
        }

        /// <summary>
        /// 画像（処理の流れの表示用）
        /// </summary>
        public class Images
        {
            public const String fig2 = "img/fig2.png";
            public const String fig3 = "img/fig3.png";
            public const String fig4 = "img/fig4.png";
            public const String fig7 = "img/fig7.png";
            public const String fig8 = "img/fig8.png";
            public const String fig9 = "img/fig9.png";
            public const String fig10 = "img/fig10.png";

        }

        public class Others
        {
            /// <summary>
            /// Command-line switch prefixes, each ending in a colon.
            /// </summary>
            public const string ProgressPrefix = "/p:";      // Argument of "Startup"
            public const string CorrectNumberPrefix = "/o:"; // Argument of "Startup", Nomerize option (2014/10/24)
            /// <summary>
            /// These paths start with a backslash so they can be appended directly to a directory
            /// path; the x64 and Win32 entries point at separate executables.
            /// </summary>
            public const string ExeName_x64 = "\\polylib64\\PolyLib_x64.exe";  // ExeName
            public const string ExeName_Win32 = "\\polylib32\\PolyLib_Win32.exe";  // ExeName
            /// <summary>
            /// Uses the file dialog Filter format: description and pattern alternate, separated by
            /// "|", and several patterns for one entry are joined with ";".
            /// </summary>
            public const string InputFileFilter = "全ての対応フォーマット (*.stl *.obj *.ply *.off *.nas *.bdf *.blk)|*stl;*.obj;*.ply;*.off;*.nas;*.bdf;*.blk|STLファイル(*.stl)|*.stl|OBJファイル(*.obj)|*.obj|PLYファイル(*.ply)|*.ply|OFFファイル(*.off)|*.off|NASファイル(*.nas)|*.nas|BDFファイル(*.bdf)|*.bdf|BLKファイル(*.blk)|*.blk|すべてのファイル(*.*)|*.*"; // (2014/11/04)
            public const string Period = ".";
            public const string Url = "http://www.vendor.example/polygon/";
            public const string FileDialogExt = "*.*";
            public const string ShiftJIS = "shift_jis";
            /// <summary>
            /// Both viewer paths begin and end with a backslash, ready to sit between a base
            /// directory and a file name.
            /// </summary>
            public const string view32ExePath = "\\view32\\";        // バッチ実行ファイルのパス(2014/10/15)
            public const string view64ExePath = "\\view64\\";        // バッチ実行ファイルのパス(2014/10/15)
            public const string FileFormatsForCheck = ".stl.obj.ply.off.nas.bdf.blk"; // 対応形式　というかドットをつけて検索してる箇所が
                                                                                      // あるのでそこのために手動で「.」つけて保持
        }
    }
}
