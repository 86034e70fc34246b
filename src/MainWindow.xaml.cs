/*
 * Hosts the window for mesh cleaning and viewing: it reads defaults from the application settings,
 * builds command lines for an external cleaning executable and a viewer executable, and launches
 * them as child processes. A cleaning run starts in clean_Click, which prepares the process and
 * starts the BackgroundWorker. bw_DoCleaning starts the process and waits for it to exit. The
 * process's standard-output lines become progress reports, which bw_cleanProgressChanged turns
 * into progress-bar steps, a status label and eight result fields. The fields currentTab, count,
 * viewerCount and polyLib_cleaning are shared by these handlers, so the UI thread, the worker and
 * the process events all depend on them being reset in the right places.
 */
using RkLicenseManager;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.IO;
using System.Configuration;
using System.Reflection;

namespace PolygonEditor
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Runs the wait for the cleaning process off the UI thread; its progress and completion
        /// events are what update the window.
        /// </summary>
        private BackgroundWorker bwCleaning;
        
        private string originalInput = string.Empty;
        /// <summary>
        /// Index of the tab that last got focus (0 cleaning, 1 viewer, 2 information), set only by
        /// the tab GotFocus handlers and used by the buttons to pick which text boxes they act on.
        /// </summary>
        private int currentTab;
        private string executablePath = string.Empty;
        /// <summary>
        /// Number of viewer processes that have been started and have not yet raised Exited;
        /// changed only through Interlocked, because Exited fires off the UI thread.
        /// </summary>
        private int viewerCount;
        /// <summary>
        /// Limit on running viewers, read from MaxViewerCount in Window_Loaded or taken from the
        /// built-in default if that setting does not parse as an integer.
        /// </summary>
        private int MaxCount;
        /// <summary>
        /// Position (0 to 7) of the next result field to fill from a "/o:" output line; reset to 0
        /// after every cleaning run.
        /// </summary>
        private int count;
        /// <summary>
        /// The current cleaning child process; clean_Click disposes the previous one and replaces
        /// it on each run.
        /// </summary>
        private Process polyLib_cleaning;
        /// <summary>
        /// Used only to decrypt the command-line format string for the cleaning executable.
        /// </summary>
        private RkLicenseManager.RkLicense license;

        /// <summary>
        /// The worker's three handlers are attached here, once; RunWorkerAsync is called later from
        /// clean_Click.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            this.license = new RkLicense();

            // bw初期化
            this.bwCleaning = new BackgroundWorker();
            // Progress reporting must be on for the output handler's ReportProgress calls, and
            // cancellation support must be on for CancelAsync in the cancel and closing handlers.
            this.bwCleaning.WorkerReportsProgress = true;
            this.bwCleaning.WorkerSupportsCancellation = true;
            this.bwCleaning.DoWork += new DoWorkEventHandler(this.bw_DoCleaning);
            this.bwCleaning.ProgressChanged += new ProgressChangedEventHandler(this.bw_cleanProgressChanged);
            this.bwCleaning.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bw_CleaningCompleted);
        }

        #region イベントハンドラ
        /// <summary>
        /// Sets up the UI from assembly metadata and app settings. Any exception here is logged,
        /// the execute button is disabled and an error box is shown, so a failed load leaves the
        /// window usable only for viewing.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // 非活性状態にしていて、表示したくないものはここで非表示にする

                // プログレスバー非表示
                this.prog.Visibility = System.Windows.Visibility.Hidden;

                // The log file name carries the current date, so each day writes to its own file.
                Logger.filename = DateTime.Now.ToString("yyyyMMdd") + "PELE.txt";

                Logger.CleanLogFiles();

                #region バージョンを取得し、画面表示に設定

                Assembly assm = Assembly.GetExecutingAssembly();
                System.Version ver = assm.GetName().Version;
                // バージョン表示
                this.version.Content = ver.ToString();

                // 著作権表示文字列取得
                AssemblyCompanyAttribute company = (AssemblyCompanyAttribute)AssemblyCompanyAttribute.GetCustomAttribute(assm, typeof(AssemblyCompanyAttribute));
                // GetCustomAttribute returns null when the attribute is absent, and the next line
                // then throws into the catch below.
                AssemblyCopyrightAttribute copyRight = (AssemblyCopyrightAttribute)AssemblyCopyrightAttribute.GetCustomAttribute(assm, typeof(AssemblyCopyrightAttribute));
                // 著作権表示
                this.copy_company.Content = copyRight.Copyright + " " + company.Company;

                #endregion バージョンを取得

                // 最大ビューワ数を取得
                bool isParseSuccess = int.TryParse(ConfigurationManager.AppSettings.Get("MaxViewerCount"), out this.MaxCount);
                // A missing or non-numeric MaxViewerCount falls back to the constant default.
                if (!isParseSuccess)
                {
                    this.MaxCount = Constant.Default.MaxViewerCount;
                }


                // 実行ファイルパス取得
                this.executablePath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);

                #region イメージ表示
                // The same system question icon is turned into a WPF bitmap for each of the five
                // help images.
                System.Drawing.Icon sysIcon = System.Drawing.SystemIcons.Question;
                this.tooltip1.Source = Imaging.CreateBitmapSourceFromHIcon(sysIcon.Handle,
                                                                       Int32Rect.Empty,
                                                                       BitmapSizeOptions.FromEmptyOptions());
                this.tooltip2.Source = Imaging.CreateBitmapSourceFromHIcon(sysIcon.Handle,
                                                                       Int32Rect.Empty,
                                                                       BitmapSizeOptions.FromEmptyOptions());
                this.tooltip3.Source = Imaging.CreateBitmapSourceFromHIcon(sysIcon.Handle,
                                                                       Int32Rect.Empty,
                                                                       BitmapSizeOptions.FromEmptyOptions());
                this.tooltip4.Source = Imaging.CreateBitmapSourceFromHIcon(sysIcon.Handle,
                                                                       Int32Rect.Empty,
                                                                       BitmapSizeOptions.FromEmptyOptions());
                this.tooltip5.Source = Imaging.CreateBitmapSourceFromHIcon(sysIcon.Handle,
                                                                       Int32Rect.Empty,
                                                                       BitmapSizeOptions.FromEmptyOptions());
                #endregion イメージ表示

                // 初期値設定
                string calTol = ConfigurationManager.AppSettings.Get("Tolerance");
                // A blank or missing Tolerance setting falls back to the default string.
                this.tol.Text = string.IsNullOrWhiteSpace(calTol) ? Constant.Default.Tolerance : calTol;
                int isSmoothOrNot;
                // Any nonzero SmoothOrNot checks the box and only 0 clears it; a missing or
                // unparsable value checks it.
                bool isSmoothParse = int.TryParse(ConfigurationManager.AppSettings.Get("SmoothOrNot"), out isSmoothOrNot);
                if (isSmoothParse)
                {
                    if (isSmoothOrNot == 0)
                    {
                        this.isSmooth.IsChecked = false;
                    }
                    else
                    {
                        this.isSmooth.IsChecked = true;
                    }
                }
                else
                {
                    this.isSmooth.IsChecked = true;
                }

                int fillHoleOrNot;
                // FillHoleOrNot follows the same rule as SmoothOrNot, except that a missing or
                // unparsable value leaves the box unchecked.
                bool isFillHoleparse = int.TryParse(ConfigurationManager.AppSettings.Get("FillHoleOrNot"), out fillHoleOrNot);
                if (isFillHoleparse)
                {
                    if (fillHoleOrNot == 0)
                    {
                        this.isRemainMaxHole.IsChecked = false;
                    }
                    else
                    {
                        this.isRemainMaxHole.IsChecked = true;
                    }
                }
                else
                {
                    this.isRemainMaxHole.IsChecked = false;
                }

                int removeOverlapOrNot;
                // RemoveOverlapOrNot: 0 clears, any other number checks, and missing or unparsable
                // leaves the box unchecked.
                bool isRemoveOverlapparse = int.TryParse(ConfigurationManager.AppSettings.Get("RemoveOverlapOrNot"), out removeOverlapOrNot);
                if (isRemoveOverlapparse)
                {
                    if (removeOverlapOrNot == 0)
                    {
                        this.isRemoveOverlapFace.IsChecked = false;
                    }
                    else
                    {
                        this.isRemoveOverlapFace.IsChecked = true;
                    }
                }
                else
                {
                    this.isRemoveOverlapFace.IsChecked = false;
                }

                int howToRemove;
                // HowToRemove picks the radio button: 0 selects by shell count, 1 by face count,
                // and any other number selects remainMicroShell; a missing or unparsable value
                // selects by shell count.
                bool isHowToRemove = int.TryParse(ConfigurationManager.AppSettings.Get("HowToRemove"), out howToRemove);
                if (isHowToRemove)
                {
                    if (howToRemove == 0)
                    {
                        this.byShellNum.IsChecked = true;
                    }
                    else if (howToRemove == 1)
                    {
                        this.byFaceNum.IsChecked = true;
                    }
                    else
                    {
                        this.remainMicroShell.IsChecked = true;
                    }
                }
                else
                {
                    this.byShellNum.IsChecked = true;
                }

                // Shell and face counts fall back to their defaults when blank; they are not
                // parsed here, so a non-numeric value only fails later in clean_Click.
                string shellNum = ConfigurationManager.AppSettings.Get("ShellNum");
                this.byShell2.Text = string.IsNullOrWhiteSpace(shellNum) ? Constant.Default.ShellNum : shellNum;

                string faceNum = ConfigurationManager.AppSettings.Get("FaceNum");
                this.byFace2.Text = string.IsNullOrWhiteSpace(faceNum) ? Constant.Default.FaceNum : faceNum;
                
            }
            catch (Exception ex)
            {
                // Disabling the execute button keeps a cleaning run from starting with a
                // half-initialised window.
                Logger.WriteErrorLog(ex);
                this.disableExecButton();
                System.Windows.MessageBox.Show(PolygonEditor.Properties.Resources.ExceptionOccured, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        #region 終了時
        /// <summary>
        /// 終了時
        /// 処理対象リストを整理、プロセスが残っていたら処理する
        /// </summary>
        private void MainWindow1_Closing(object sender, CancelEventArgs e)
        {
            // Kills a cleaning process that is still running so that it does not outlive the
            // window.
            try
            {
                // プロセスが残っていたら終了する
                if (this.polyLib_cleaning != null && !this.polyLib_cleaning.HasExited)
                {
                    // CancelAsync must come before Kill: Kill ends WaitForExit in bw_DoCleaning,
                    // which then reads CancellationPending to mark the run as cancelled.
                    this.bwCleaning.CancelAsync(); // 中止する場合だけbwのキャンセル処理必要
                    this.polyLib_cleaning.Kill();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog(ex);
            }
        }
        #endregion

        #region 表示ボタン
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // The tab decides the expanded height; tabs 1 and 2 share the same height, and any
            // other value leaves the height unchanged.
            switch (this.currentTab)
            {
                case 0:
                    this.MainWindow1.Height = Constant.Style.WINDOW_HEIGHT_EXPANDED_CLEAN;
                    break;
                case 1:
                    this.MainWindow1.Height = Constant.Style.WINDOW_HEIGHT_EXPANDED_INFORMATION;
                    break;
                case 2:
                    this.MainWindow1.Height = Constant.Style.WINDOW_HEIGHT_EXPANDED_INFORMATION;
                    break;
            }
        }

        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            this.MainWindow1.Height = Constant.Style.WINDOW_HEIGHT_COLLAPSED;
        }

        /// <summary>
        /// Selecting the cleaning tab restores whichever height matches its expander's current
        /// state.
        /// </summary>
        private void cleanTab_GotFocus(object sender, RoutedEventArgs e)
        {
            this.currentTab = 0;

            if (this.cleanExpander.IsExpanded)
            {
                this.MainWindow1.Height = Constant.Style.WINDOW_HEIGHT_EXPANDED_CLEAN;
            }
            else
            {
                this.MainWindow1.Height = Constant.Style.WINDOW_HEIGHT_COLLAPSED;
            }
        }

        /// <summary>
        /// The viewer tab always uses the collapsed height, whatever state the expander is in.
        /// </summary>
        private void viewerTab_GotFocus(object sender, RoutedEventArgs e)
        {
            this.currentTab = 1;
            this.MainWindow1.Height = Constant.Style.WINDOW_HEIGHT_COLLAPSED;
        }

        private void informationTab_GotFocus(object sender, RoutedEventArgs e)
        {
            this.currentTab = 2;
            this.MainWindow1.Height = Constant.Style.WINDOW_HEIGHT_COLLAPSED;

        }
        #endregion

        #region 各ボタンのイベントハンドラ
        #region 入力ファイル名取得ボタン
        private void InputFileButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();

            // The first filter entry groups every supported extension, and the rest list them one
            // at a time, followed by all files.
            ofd.Filter = "全ての対応フォーマット (*.stl *.obj *.ply *.off *.nas *.bdf *.blk)|*stl;*.obj;*.ply;*.off;*.nas;*.bdf;*.blk|STLファイル(*.stl)|*.stl|OBJファイル(*.obj)|*.obj|PLYファイル(*.ply)|*.ply|OFFファイル(*.off)|*.off|NASファイル(*.nas)|*.nas|BDFファイル(*.bdf)|*.bdf|BLKファイル(*.blk)|*.blk|すべてのファイル(*.*)|*.*";
            ofd.DefaultExt = "*.*";

            string initialFile = string.Empty;
            string initialDirectory = string.Empty;

            // すでにパスが入っている場合
            if (this.currentTab == 0 && !string.IsNullOrWhiteSpace(this.cleanInputFile.Text))
            {
                // 初期ファイル名、ディレクトリ
                initialFile = Path.GetFileName(this.cleanInputFile.Text);
                initialDirectory = Path.GetDirectoryName(this.cleanInputFile.Text);
            }

            // On the cleaning tab the dialog reopens at the current input file; otherwise it opens
            // in the InputFilePath setting with no file name.
            ofd.FileName = !string.IsNullOrWhiteSpace(initialFile) ? initialFile : string.Empty;
            ofd.InitialDirectory = !string.IsNullOrWhiteSpace(initialDirectory) ? initialDirectory : ConfigurationManager.AppSettings.Get("InputFilePath");

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string inputFileName = ofd.FileName;
                switch (this.currentTab)
                {
                    case 0:
                        // The output name is built by inserting the configured suffix just before
                        // the last dot. For example, C:\m\part.stl with suffix _c becomes
                        // C:\m\part_c.stl; a name with no dot gets the suffix appended.
                        int lastIndex = inputFileName.LastIndexOf(".");

                        string outputSuffix = ConfigurationManager.AppSettings.Get("CleanedFileSuffix");
                        this.cleanInputFile.Text = inputFileName;
                        // This overwrites any output path typed before, so choosing a new input
                        // always re-derives the output.
                        this.cleanOutputFile.Text = lastIndex < 0 ? inputFileName + outputSuffix : inputFileName.Insert(lastIndex, outputSuffix);
                        this.cleanOutputFile.Focus();
                        this.cleanOutputFile.Select(this.cleanOutputFile.Text.Length, 0);

                        // A new input clears the result counts from the previous run.
                        this.InitializeCleanCheckNum();
                        break;
                    case 1:
                        // The button's Uid, not its name, tells which viewer box receives the
                        // path; any Uid other than model1 fills model2.
                        if (((Button)sender).Uid.Equals("model1"))
                        {
                            this.model1.Text = inputFileName;
                            this.model1.Focus();
                            this.model1.Select(this.model1.Text.Length, 0);
                        }
                        else
                        {
                            this.model2.Text = inputFileName;
                            this.model2.Focus();
                            this.model2.Select(this.model2.Text.Length, 0);
                        }
                        break;
                }
            }
        }
        #endregion

        #region 出力先取得ボタン
        /// <summary>
        /// Lets the user pick a folder for the cleaning output while keeping the current output
        /// file name.
        /// </summary>
        private void OutputDirectoryButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();

            string initialOutputFileName = string.Empty;
            string initialDirectoryPath = string.Empty;

            if (this.currentTab == 0 && !string.IsNullOrWhiteSpace(this.cleanOutputFile.Text))
            {
                initialOutputFileName = Path.GetFileName(this.cleanOutputFile.Text);
                initialDirectoryPath = Path.GetDirectoryName(this.cleanOutputFile.Text);
            }

            // The preselected path is the whole current output path, file name included, or the
            // OutputFilePath setting when no output path is set yet.
            fbd.SelectedPath = string.IsNullOrWhiteSpace(initialDirectoryPath) ? ConfigurationManager.AppSettings.Get("OutputFilePath") : initialDirectoryPath + "\\" + initialOutputFileName;

            // ファイルダイアログを開く
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                switch (this.currentTab)
                {
                    case 0:
                        // When no output path existed before, initialOutputFileName is empty, so
                        // the result is the chosen folder followed by a trailing backslash.
                        this.cleanOutputFile.Text = fbd.SelectedPath + "\\" + initialOutputFileName;
                        break;
                }

            }
        }
        #endregion

        #region きれいにするボタン
        /// <summary>
        /// 実行ボタンを押した時
        /// </summary>
        private void clean_Click(object sender, RoutedEventArgs e)
        {
            // Cleaning is refused while the number of open viewers is at the limit, using the same
            // message as the viewer limit.
            if (this.viewerCount >= this.MaxCount)
            {
                System.Windows.MessageBox.Show(PolygonEditor.Properties.Resources.ViewerCountLimit, "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return;
            }

            this.processingStatus.Content = string.Empty;
            this.processingStatus.Visibility = System.Windows.Visibility.Visible;

            try
            {
                bool isErrorInput = false;
                StringBuilder sb = new StringBuilder();

                // 入力ファイル存在チェック
                if (!File.Exists(this.cleanInputFile.Text))
                {
                    isErrorInput = true;
                    sb.Append(PolygonEditor.Properties.Resources.InputFileInvalid).Append(Environment.NewLine);
                }

                string inputFileParam = string.Empty;
                string outputFileParam = string.Empty;
                // The extension check fails (non-zero) when either the input or the output
                // extension is not one of the seven supported; its messages are gathered with the
                // missing-file message so that both can show in one box.
                int returnValue = this.decideInputOutputParameter(Path.GetExtension(this.cleanInputFile.Text), Path.GetExtension(this.cleanOutputFile.Text), ref inputFileParam, ref outputFileParam);

                if (returnValue != 0)
                {
                    isErrorInput = true;
                    sb.Append(PolygonEditor.Properties.Resources.InvalidFileExtension).Append(Environment.NewLine);
                }

                if (isErrorInput)
                {
                    System.Windows.MessageBox.Show(sb.ToString(), "InputError", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }

                // プログレスバー可視化
                this.prog.Visibility = System.Windows.Visibility.Visible;

                // 実行ボタンを押下不可に
                this.clean.IsEnabled = false;

                // The count option is signed: by shell count it is positive, by face count it is
                // negated, and the third radio choice leaves it 0. For example, face count 500
                // gives -500. A non-numeric box makes int.Parse throw, which goes to the catch
                // below.
                int operation = 0;
                if (this.byShellNum.IsChecked == true)
                {
                    operation = int.Parse(string.IsNullOrEmpty(this.byShell2.Text) ? Constant.Default.ShellNum : this.byShell2.Text);
                }
                else if (this.byFaceNum.IsChecked == true)
                {
                    operation = -int.Parse(string.IsNullOrEmpty(this.byFace2.Text) ? Constant.Default.FaceNum : this.byFace2.Text);
                }

                // プロセス生成
                ProcessStartInfo psi = new ProcessStartInfo();

                // The executable follows the bitness of this process, not of the OS, unlike the
                // viewer in execViewer.
                string path = Environment.Is64BitProcess ? @"\polylib64\PolyLib_x64.exe" : @"\polylib32\PolyLib_Win32.exe";
                psi.FileName = this.executablePath + path;


                // The decrypted text is a composite format string whose placeholders 0 to 5 take,
                // in order, the input-type switch, the quoted input path, the tolerance, 150 or 0
                // for overlap removal, 1 or 0 for keeping the largest hole, and the signed count.
                String decSec = license.Decrypt(Constant.FormatString.CleaningCheckParameter);
                string arguments = string.Format(decSec,
                    inputFileParam,
                    this.pathWrapping(this.cleanInputFile.Text),
                    string.IsNullOrEmpty(this.tol.Text) ? Constant.Default.Tolerance : this.tol.Text,
                    this.isRemoveOverlapFace.IsChecked.Value ? "150" : "0",
                    this.isRemainMaxHole.IsChecked.Value ? "1" : "0",
                    operation);

                psi.Arguments = arguments;
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.RedirectStandardError = true;
                psi.RedirectStandardOutput = true;

                // Only one cleaning process is kept at a time; the previous one is disposed before
                // a new Process replaces it.
                if (this.polyLib_cleaning != null)
                {
                    this.polyLib_cleaning.Dispose();
                }
                this.polyLib_cleaning = new Process();
                this.polyLib_cleaning.StartInfo = psi;
                this.polyLib_cleaning.OutputDataReceived += new DataReceivedEventHandler(cleaning_OutputDataReceived);
                this.polyLib_cleaning.ErrorDataReceived += new DataReceivedEventHandler(cleaning_ErrorDataReceived);
                
                // Output must stay redirected with the handlers attached before bw_DoCleaning
                // calls the Begin...ReadLine methods. The result fields are cleared before the
                // worker starts so that counts from the new run start from zero.
                this.polyLib_cleaning.EnableRaisingEvents = true;

                // チェック欄初期化
                this.InitializeCleanCheckNum();

                // ワーカー開始
                this.bwCleaning.RunWorkerAsync();

            }
            catch (Exception ex)
            {
                // On failure the process has usually not been started yet; the button is
                // re-enabled because it was disabled earlier in the try.
                if (this.polyLib_cleaning != null && !this.polyLib_cleaning.HasExited)
                {
                    this.polyLib_cleaning.Close();
                }

                // 実行ボタンを押下可に
                this.clean.IsEnabled = true;

                Logger.WriteErrorLog(ex);
                System.Windows.MessageBox.Show(PolygonEditor.Properties.Resources.ExceptionOccured, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        #endregion

        #region 清掃中止ボタン
        /// <summary>
        /// Cancel does nothing unless a cleaning process exists and is still running; CancelAsync
        /// comes before Kill for the reason given in the closing handler.
        /// </summary>
        private void cancelClean_Click(object sender, RoutedEventArgs e)
        {
            if (this.polyLib_cleaning != null && !this.polyLib_cleaning.HasExited)
            {
                this.bwCleaning.CancelAsync();
                this.polyLib_cleaning.Kill();
            }
        }
        #endregion

        #region 表示ボタン
        /// <summary>
        /// Opens the viewer on the cleaning input and output (with the /i option) or on the two
        /// viewer boxes (without it). If only the second box is filled, its path is moved into the
        /// first.
        /// </summary>
        private void ExecViewer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string first = string.Empty;
                string second = string.Empty;

                bool hasOption = true;

                switch (this.currentTab)
                {
                    // きれいにする時
                    case 0:
                        first = this.cleanInputFile.Text;
                        second = this.cleanOutputFile.Text;
                        break;

                    // 表示の時
                    case 1:
                        // The viewer tab passes its paths with no option; the information tab
                        // leaves both paths empty and returns at the blank check.
                        hasOption = false;
                        first = this.model1.Text;
                        second = this.model2.Text;
                        // model1に入力なし、model2に入力ありの場合は入れ替える。
                        if (first.Equals(string.Empty) && !second.Equals(string.Empty))
                        {
                            first = second;
                            second = string.Empty;
                        }
                        break;
                }

                // 両方とも空っぽの場合はここで返す
                if (string.IsNullOrWhiteSpace(first))
                {
                    return;
                }

                string inputFileParam = string.Empty;
                string outputFileParam = string.Empty;
                // The extension check here only gates the launch; an unsupported extension returns
                // without any message, unlike in clean_Click.
                int returnValue = this.decideInputOutputParameter(Path.GetExtension(first), Path.GetExtension(second), ref inputFileParam, ref outputFileParam);

                if (returnValue == -1)
                {
                    // ビューア起動エラーなので場合はこの処理終了
                    return;
                }

                // execViewer itself checks the viewer limit and whether the first file exists.
                this.execViewer(first, second, hasOption);

            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog(ex);
                System.Windows.MessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        #endregion

        #region リンククリックイベントハンドラ
        private void HyperLink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.vendor.example/polygon/");
        }
        #endregion

        #region 共通
        /// <summary>
        ///キーイベント
        /// 数字の入力しか受け付けない
        /// </summary>
        private void common_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Clears the system clipboard on every key press in the box, before the key is
            // filtered.
            Clipboard.Clear();

            TextBox targetBox = sender as TextBox;
            if (targetBox != null)
            {
                // Only digits from either row, Delete, period, Backspace and Tab pass through; any
                // other key is marked handled, so it never reaches the text box.
                if ((Key.D0 <= e.Key && e.Key <= Key.D9) || (Key.NumPad0 <= e.Key && e.Key <= Key.NumPad9)
                    || Key.Delete == e.Key || Key.OemPeriod == e.Key || Key.Back == e.Key || Key.Tab == e.Key)
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }
        #endregion
        #endregion

        #region bwイベントハンドラ
        #region 修復 ~ 終了
        /// <summary>
        /// エラー修復
        /// </summary>
        private void bw_DoCleaning(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. Start must come before the Begin...ReadLine calls, which
            // start the async reads that raise the output events.
            this.polyLib_cleaning.Start();
            this.polyLib_cleaning.BeginOutputReadLine();
            this.polyLib_cleaning.BeginErrorReadLine();

            // Blocks the worker until the process exits, whether it finished or was killed.
            this.polyLib_cleaning.WaitForExit();

            // The flag is set only by CancelAsync before a Kill, so a process that fails on its
            // own is reported through its exit code instead.
            if (this.bwCleaning.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// エラー修復 処理終了時
        /// </summary>
        private void bw_CleaningCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after the worker ends; it re-enables the execute button before
            // deciding between a cancel message and an exit-code check.
            try
            {
                // プログレスバー初期化
                this.prog.Value = 0;

                // 実行ボタンを押下可に
                this.clean.IsEnabled = true;

                if (e.Cancelled)
                {
                    System.Windows.MessageBox.Show(PolygonEditor.Properties.Resources.CancelProcess, "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }
                else // 正常終了/エラー終了
                {
                    // A non-zero exit code is turned into an exception so that the catch below
                    // logs it and shows it with the code appended.
                    if (!this.polyLib_cleaning.ExitCode.Equals(0))
                    {
                        throw new Exception(PolygonEditor.Properties.Resources.PolyLibReturnsBadStatus + "：" + this.polyLib_cleaning.ExitCode);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog(ex);
                System.Windows.MessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                // Resetting count here lets the next run's "/o:" lines fill the result fields
                // again from the first one.
                this.count = 0;
                this.prog.Visibility = System.Windows.Visibility.Hidden;
                this.processingStatus.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region cleaning
        /// <summary>
        /// cleaningのプロセスがエラー出力をした時
        /// </summary>
        private void cleaning_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Error-output lines are only logged, and blank lines are skipped.
            if (!string.IsNullOrWhiteSpace(e.Data))
            {
                Logger.WriteErrorLog(e.Data);
            }
        }

        /// <summary>
        /// cleaningのプロセスが標準出力をした時
        /// </summary>
        private void cleaning_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Null Data marks the end of the stream. Lines are sorted by their three-character
            // prefix, which is stripped before the rest is reported; lines with any other prefix
            // are ignored.
            if (e.Data != null)
            {
                #region safe code
                if (e.Data.StartsWith("/p:"))
                {
                    // A "/p:" line adds 10 to the progress bar and carries status text, while a
                    // "/o:" line reports 0 and carries the next result count. ReportProgress
                    // marshals both to the UI thread that started the worker.
                    this.bwCleaning.ReportProgress(10, e.Data.Substring(3));
                }
                else if (e.Data.StartsWith("/o:"))
                {
                    // 初期時に処理開始を知らせる
                    this.bwCleaning.ReportProgress(0, e.Data.Substring(3));
                }
                #endregion
            }
        }
        #endregion
        #region updateprog
        /// <summary>
        /// The percentage doubles as a message type: 0 means a result value and anything else means
        /// a status line, and the progress bar is advanced by it in either case.
        /// </summary>
        private void bw_cleanProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // プログレスバー増加
            this.prog.Value += e.ProgressPercentage;
            // Result values fill the eight fields in a fixed order, one per "/o:" line, so that
            // order must match the executable's output; a ninth or later line is ignored.
            if (e.ProgressPercentage == 0)
            {
                if (this.count == 0)
                {
                    this.InvalidFrontBack.Text = e.UserState.ToString();
                    this.count++;
                }
                else if (this.count == 1)
                {
                    this.TinyDistance.Text = e.UserState.ToString();
                    this.count++;
                }
                else if (this.count == 2)
                {
                    this.TinyFace.Text = e.UserState.ToString();
                    this.count++;
                }
                else if (this.count == 3)
                {
                    this.NonManifold.Text = e.UserState.ToString();
                    this.count++;
                }
                else if (this.count == 4)
                {
                    this.Hole.Text = e.UserState.ToString();
                    this.count++;
                }
                else if (this.count == 5)
                {
                    this.UpsideDown.Text = e.UserState.ToString();
                    this.count++;
                }
                else if (this.count == 6)
                {
                    this.RemovedShell.Text = e.UserState.ToString();
                    this.count++;
                }
                else if (this.count == 7)
                {
                    this.OpenEdge.Text = e.UserState.ToString();
                    this.count++;
                }
            }
            else
            {
                // Non-zero reports replace the status label with the text after the "/p:" prefix.
                if (e.UserState != null)
                {
                    this.processingStatus.Content = e.UserState.ToString();
                }
            }
        }
        #endregion
        #endregion

        #region viewer
        /// <summary>
        /// Raised on a thread-pool thread when a viewer exits, because EnableRaisingEvents is set
        /// in execViewer; it logs a non-zero exit, frees a viewer slot and disposes the process.
        /// </summary>
        void viewer_Exited(object sender, EventArgs e)
        {
            Process proc = (Process)sender;
            if (proc.ExitCode != 0)
            {
                // Only the first line of the viewer's redirected standard output is added to the
                // log entry.
                Logger.WriteErrorLog(string.Format("ビューアが異常終了しました：{0} \r\n{1}", proc.ExitCode, proc.StandardOutput.ReadLine()));
            }

            // Decrementing here pairs with the Increment after Start in execViewer, so the count
            // tracks only viewers that really started.
            System.Threading.Interlocked.Decrement(ref this.viewerCount);
            proc.Dispose();
        }
        #endregion
        #endregion

        #region その他メソッド
        #region GUI操作
        /// <summary>
        /// きれいにするチェック欄の変更
        /// </summary>
        private void ChangeCheckBoxState(object sender, RoutedEventArgs e)
        {
            // Picks the two preview images from the smooth and keep-largest-hole boxes. With
            // smoothing off, both cases show the same top image. An indeterminate (null) state
            // matches no branch, so the images stay as they were.
            if (this.isSmooth.IsChecked == true && this.isRemainMaxHole.IsChecked == false)
            {
                BitmapImage topImg = new BitmapImage(new Uri("img/fig2.png", UriKind.Relative));
                this.afterImageTop.Source = topImg;
                BitmapImage bottomImg = new BitmapImage(new Uri("img/fig7.png", UriKind.Relative));
                this.afterImageBottom.Source = bottomImg;
            }
            else if (this.isSmooth.IsChecked == true && this.isRemainMaxHole.IsChecked == true)
            {
                BitmapImage topImg = new BitmapImage(new Uri("img/fig3.png", UriKind.Relative));
                this.afterImageTop.Source = topImg;
                BitmapImage bottomImg = new BitmapImage(new Uri("img/fig8.png", UriKind.Relative));
                this.afterImageBottom.Source = bottomImg;
            }
            else if (this.isSmooth.IsChecked == false && this.isRemainMaxHole.IsChecked == false)
            {
                BitmapImage topImg = new BitmapImage(new Uri("img/fig4.png", UriKind.Relative));
                this.afterImageTop.Source = topImg;
                BitmapImage bottomImg = new BitmapImage(new Uri("img/fig9.png", UriKind.Relative));
                this.afterImageBottom.Source = bottomImg;
            }
            else if (this.isSmooth.IsChecked == false && this.isRemainMaxHole.IsChecked == true)
            {
                BitmapImage topImg = new BitmapImage(new Uri("img/fig4.png", UriKind.Relative));
                this.afterImageTop.Source = topImg;
                BitmapImage bottomImg = new BitmapImage(new Uri("img/fig10.png", UriKind.Relative));
                this.afterImageBottom.Source = bottomImg;
            }
        }
        #endregion GUI操作

        #region ビューア起動
        /// <summary>
        /// ビューア起動
        /// </summary>
        /// <param name="first">第一引数ファイルパス</param>
        /// <param name="second">第二引数ファイルパス</param>
        /// <param name="hasOption">/i オプションを付けるか</param>
        private void execViewer(string first, string second, bool hasOption)
        {
            // Launches one viewer process when below the limit; otherwise it shows the limit
            // message. A missing first file shows an input error and starts nothing.
            if (this.viewerCount < this.MaxCount)
            {
                Process proc = new Process();
                ProcessStartInfo psi = new ProcessStartInfo();

                // OSによって32bit版64bit版のビューアを呼び出す
                if (System.Environment.Is64BitOperatingSystem)
                {
                    // The viewer folder follows the OS bitness, not this process's bitness.
                    psi.FileName = this.executablePath + @"\view64\view.exe";
                }
                else
                {
                    psi.FileName = this.executablePath + @"\view32\view.exe";
                }

                if (!File.Exists(first))
                {
                    System.Windows.MessageBox.Show(PolygonEditor.Properties.Resources.InputFileInvalid, "InputError", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }

                // The second path is passed only when that file exists. With hasOption the /i
                // switch goes before both paths, and with a single file no switch is added.
                if (hasOption)
                {
                    psi.Arguments = File.Exists(second) ? string.Format("{0} {1} {2}", @"/i", this.pathWrapping(first), this.pathWrapping(second)) : this.pathWrapping(first);
                }
                else
                {
                    psi.Arguments = File.Exists(second) ? string.Format("{0} {1}", this.pathWrapping(first), this.pathWrapping(second)) : this.pathWrapping(first);
                }
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.RedirectStandardError = true;
                psi.RedirectStandardOutput = true;

                proc.EnableRaisingEvents = true;
                proc.Exited += new EventHandler(this.viewer_Exited);
                proc.StartInfo = psi;

                // An exception from Start propagates to the caller's catch, and the viewer count
                // is not incremented.
                proc.Start();

                // Interlocked is used because viewer_Exited decrements the count on another
                // thread.
                System.Threading.Interlocked.Increment(ref this.viewerCount);
                return;
            }

            System.Windows.MessageBox.Show(PolygonEditor.Properties.Resources.ViewerCountLimit, "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }
        #endregion

        #region 実行ボタン押下不可
        /// <summary>
        /// 実行ボタン押下不可
        /// </summary>
        private void disableExecButton()
        {
            // Disables the execute control; it is called only when window loading fails.
            this.CheckAndClean.IsEnabled = false;
        }
        #endregion

        #region ファイルのパスをエスケープ"で囲む
        /// <summary>
        /// "で囲む
        /// </summary>
        /// <param name="path">ファイルのパス</param>
        /// <returns>"で囲まれたパス</returns>
        private string pathWrapping(string path)
        {
            Encoding shiftJis = System.Text.Encoding.GetEncoding("shift_jis");
            shiftJis.GetBytes(path);

            // Wrapping the path in double quotes keeps paths that contain spaces as one
            // command-line argument.
            return "\"" + path + "\"";
        }
        #endregion

        #region -is -max等のパラメータ決定
        /// <summary>
        /// -is -max等のパラメータ決定
        /// </summary>
        /// <param name="inputFileExtension">入力ファイルの拡張子</param>
        /// <param name="outputFileExtension">出力ファイルの拡張子</param>
        private int decideInputOutputParameter(string inputFileExtension, string outputFileExtension,
            ref string inputParam, ref string outputParam)
        {
            // Maps a file extension to a command-line switch for input and for output by its
            // position in one concatenated list. It returns -1 if either side is unmatched and 0
            // otherwise, and leaves a ref parameter unchanged when its side has no match.
            int returnValue = 0;

            // Each entry is four characters long, so a matched extension's index is a multiple of
            // 4: .stl is at 0, .obj at 4, .ply at 8, .off at 12, and .nas, .bdf and .blk at 16, 20
            // and 24.
            string fileExtensionList = ".stl.obj.ply.off.nas.bdf.blk";

            // An empty input extension is forced to -1, so a file with no extension is rejected.
            int inputExtensionIndex = inputFileExtension == string.Empty ? -1 : fileExtensionList.IndexOf(inputFileExtension.ToLower());
            // The output side has no empty-string guard; IndexOf of an empty string returns 0, so
            // an empty output extension maps to the STL switch.
            int outputExtensionIndex = fileExtensionList.IndexOf(outputFileExtension.ToLower());

            // Example: ".OBJ" is lowered to ".obj", found at index 4, and mapped to -iobj.
            switch (inputExtensionIndex)
            {
                case 0:
                    inputParam = "-is";
                    break;
                case 4:
                    inputParam = "-iobj";
                    break;
                case 8:
                    inputParam = "-iply";
                    break;
                case 12:
                    inputParam = "-ioff";
                    break;
                case 16:
                case 20:
                case 24:
                    // The three extensions at indexes 16, 20 and 24 share one input switch.
                    inputParam = "-ib";
                    break;
                default:
                    // 知らない拡張子はエラー
                    returnValue = -1;
                    break;
            }

            // The output switches mirror the input ones, and the three extensions at indexes 16,
            // 20 and 24 again share one switch.
            switch (outputExtensionIndex)
            {
                case 0:
                    outputParam = "-es";
                    break;
                case 4:
                    outputParam = "-eobj";
                    break;
                case 8:
                    outputParam = "-eply";
                    break;
                case 12:
                    outputParam = "-eoff";
                    break;
                case 16:
                case 20:
                case 24:
                    outputParam = "-ebe";
                    break;
                default:
                    // 知らない拡張子はエラー
                    returnValue = -1;
                    break;
            }

            return returnValue;
        }
        #endregion 

        #region きれいにするチェック欄初期化
        /// <summary>
        /// きれいにするチェック欄初期化
        /// </summary>
    private void InitializeCleanCheckNum()
    {
      // Resets the eight result fields that bw_cleanProgressChanged fills. It is called when a new
      // input file is chosen and before each run starts.
      this.InvalidFrontBack.Text = "0";
      this.TinyDistance.Text = "0";
      this.TinyFace.Text = "0";
      this.NonManifold.Text = "0";
      this.Hole.Text = "0";
      this.UpsideDown.Text = "0";
      this.RemovedShell.Text = "0";
      this.OpenEdge.Text = "0";
    }
    #endregion
        #endregion
  }
}
