/*
 * Runs a one-window installer: it checks the chosen folder, copies an embedded setup package to a
 * fresh temp folder while hashing it, and reuses or downloads the launcher. It then runs the
 * package silently and polls the state file the package writes to move the progress bar.
 * InstallClick drives the whole sequence and sets busy, work, stateFile and backend, which
 * RequestCancel, UpdateProgress and Cleanup read. Cancelling stops the token while no child
 * process runs, and afterwards writes a ".cancel" file beside the state file. MicrosoftSignature
 * checks the Authenticode signature of the WebView2 installer, which is downloaded only as a
 * fallback.
 */
using Microsoft.Win32;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Input;
using Forms = System.Windows.Forms;

namespace LorneRia;

public partial class MainWindow : Window
{
    /// <summary>
    /// busy is true from validation to the finally block of InstallClick; installed turns the
    /// primary button into a launch button; cancelling stays set until the next InstallClick.
    /// </summary>
    bool busy, installed, cancelling;
    /// <summary>
    /// Path of the per-attempt temp folder; it is null when no attempt has run or when Cleanup
    /// managed to delete it.
    /// </summary>
    string? work;
    /// <summary>
    /// The package gets this path through an environment variable, and RequestCancel appends
    /// ".cancel" to it.
    /// </summary>
    string? stateFile;
    /// <summary>
    /// A cancelled source cannot be reused, so InstallClick swaps in a new one before a retry.
    /// </summary>
    CancellationTokenSource extractCancellation = new();
    /// <summary>
    /// Non-null only while RunBackend waits on the package, which is how RequestCancel picks its
    /// way of cancelling.
    /// </summary>
    Process? backend;
    /// <summary>
    /// Recomputed from the text box on each read, so both the launch and the check after install
    /// follow the path that was finally accepted.
    /// </summary>
    string InstalledExe
        => Path.Combine(InstallPath.Text.Trim(), "Launcher", "RALNETEC Online.exe");

    public MainWindow()
    {
        InitializeComponent();
        // ToString(3) keeps major.minor.build and drops the revision.
        var version = Assembly.GetExecutingAssembly().GetName().Version?.ToString(3) ?? "2.8.4";
        VersionLabel.Text = "ЛАУНЧЕР RALNETEC / " + version;
        // A folder stored in the registry wins; otherwise LocalAppData\Programs\RALNETEC Online is
        // used.
        InstallPath.Text = Registry.GetValue(
                @"HKEY_CURRENT_USER\Software\RALNETEC Online", "InstallDir", null) as string
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Programs", "RALNETEC Online");
        // Keeps the window 24 pixels shorter than the work area on small screens.
        Height = Math.Min(Height, SystemParameters.WorkArea.Height - 24);
    }

    void BrowseClick(object sender, RoutedEventArgs e)
    {
        using var dialog = new Forms.FolderBrowserDialog
        {
            Description = "Папка RALNETEC Online",
            UseDescriptionForTitle = true,
            InitialDirectory = InstallPath.Text,
        };
        if (dialog.ShowDialog() == Forms.DialogResult.OK) InstallPath.Text = dialog.SelectedPath;
    }

    void DragWindow(object sender, MouseButtonEventArgs e)
    {
        // DragMove throws InvalidOperationException unless the left button is down, and the catch
        // below covers a release that races this check.
        if (e.ButtonState != MouseButtonState.Pressed) return;
        try
        {
            DragMove();
        }
        catch (InvalidOperationException)
        {
        }
    }

    void MinimizeClick(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;

    void CloseClick(object sender, RoutedEventArgs e)
    {
        // The cancel button is also wired to this handler, so during an install both buttons
        // cancel and neither closes the window.
        if (busy) RequestCancel();
        else Close();
    }

    void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (busy)
        {
            // Keeps the window open so the package and temp folder are not left behind while it
            // still runs; the user can close it once busy clears.
            e.Cancel = true;
            RequestCancel();
        }
        else Cleanup();
    }

    void RequestCancel()
    {
        // Repeated clicks do nothing until InstallClick resets the flag.
        if (cancelling) return;
        cancelling = true;
        // No child process: extraction, downloads and the next RunBackend all watch this token.
        if (backend == null)
        {
            extractCancellation.Cancel();
        }
        else if (stateFile != null)
        {
            // The package is expected to notice this file between steps, so cancelling waits for
            // the current step to end.
            try { File.WriteAllText(stateFile + ".cancel", "cancel"); }
            catch (IOException) { }
            StageLabel.Text = "Отменяем после текущего шага…";
            DetailLabel.Text = "Дождитесь завершения текущего шага.";
        }
        CancelButton.IsEnabled = false;
    }

    async void InstallClick(object sender, RoutedEventArgs e)
    {
        // After a successful install the same button starts the installed launcher and closes the
        // setup window.
        if (installed)
        {
            try
            {
                Process.Start(new ProcessStartInfo(InstalledExe) { UseShellExecute = true });
                Close();
            }
            catch (Exception ex)
            {
                DetailLabel.Text = "Не удалось запустить лаунчер: " + ex.Message;
            }

            return;
        }

        if (busy) return;
        cancelling = false;
        // Creates a new source only after a cancel, since a cancelled token would end the retry at
        // once.
        if (extractCancellation.IsCancellationRequested)
        {
            extractCancellation.Dispose();
            extractCancellation = new CancellationTokenSource();
        }

        string destination;
        try
        {
            destination = ValidateDestination(InstallPath.Text);
            // Needs 300 MiB (314572800 bytes) free on the target drive's root.
            if (new DriveInfo(Path.GetPathRoot(destination)!).AvailableFreeSpace < 300L * 1024 * 1024)
            {
                throw new IOException("Для установки лаунчера нужно не менее 300 МБ свободного места.");
            }

            InstallPath.Text = destination;
        }
        catch (Exception ex) when (ex is ArgumentException or IOException or NotSupportedException)
        {
            MessageBox.Show(this, ex.Message, "Папка установки",
                MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        // From here on the finally block clears busy and restores the buttons.
        busy = true;
        OptionsPanel.Visibility = Visibility.Collapsed;
        ProgressPanel.Visibility = Visibility.Visible;
        PrimaryButton.IsEnabled = false;
        CancelButton.Content = "ОТМЕНИТЬ";
        try
        {
            // Each attempt gets a fresh folder named "LorneRia-<guid>", the only pattern Cleanup
            // will delete. This keeps the CreateNew calls below from hitting old files.
            work = Path.Combine(Path.GetTempPath(), "LorneRia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            stateFile = Path.Combine(work, "state.ini");
            var payload = Path.Combine(work, "setup.exe");
            // Copies the embedded resource in 1 MiB chunks, hashing each chunk as it is written,
            // so the file is read only once.
            using (var source = Assembly.GetExecutingAssembly()
                             .GetManifestResourceStream("payload.setup")
                             ?? throw new InvalidDataException("Отсутствует установочный пакет."))
            await using (var output = new FileStream(payload, FileMode.CreateNew, FileAccess.Write,
                             FileShare.None, 1024 * 1024, true))
            {
                var buffer = new byte[1024 * 1024];
                long done = 0;
                using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
                while (true)
                {
                    int size = await source.ReadAsync(buffer, extractCancellation.Token);
                    if (size <= 0) break;
                    hash.AppendData(buffer, 0, size);
                    await output.WriteAsync(buffer.AsMemory(0, size), extractCancellation.Token);
                    done += size;
                    // Extraction fills 0–3% of the bar; 4864 of 9728 bytes gives 1.5.
                    Progress.Value = 3.0 * done / SetupPayloadInfo.Size;
                    DetailLabel.Text = $"Подготовка пакета · {done / 1048576} / {SetupPayloadInfo.Size / 1048576} МБ";
                }

                // Both the byte count and the uppercase hex SHA-256 must match the pinned
                // constants.
                if (done != SetupPayloadInfo.Size ||
                    Convert.ToHexString(hash.GetHashAndReset()) != SetupPayloadInfo.Sha256)
                {
                    throw new InvalidDataException("Установочный пакет повреждён. Скачайте Setup заново.");
                }
            }

            // Catches a cancel that came after the last chunk was read.
            extractCancellation.Token.ThrowIfCancellationRequested();
            var launcher = Path.Combine(work, "RALNETEC Online.exe");
            // A launcher file next to the setup exe is used only if its size and hash match, which
            // saves the download.
            var adjacent = Path.Combine(AppContext.BaseDirectory, "RALNETEC Online.exe");
            StageLabel.Text = "Загрузка лаунчера…";
            Progress.IsIndeterminate = false;
            if (await SetupDownload.MatchesAsync(adjacent, SetupPayloadInfo.LauncherSize,
                    SetupPayloadInfo.LauncherSha256, extractCancellation.Token))
            {
                File.Copy(adjacent, launcher);
            }
            else
            {
                await SetupDownload.FetchAsync(new Uri(SetupPayloadInfo.LauncherUrl), launcher,
                    SetupPayloadInfo.LauncherSize,
                    SetupPayloadInfo.LauncherSha256,
                    new Progress<SetupTransfer>(p =>
                    {
                        // The download fills 5–70%; halfway (44802465 bytes) gives about 37.5.
                        // Math.Max keeps the bar from moving back.
                        Progress.Value = Math.Max(Progress.Value,
                            5 + 65.0 * p.Bytes / SetupPayloadInfo.LauncherSize);
                        DetailLabel.Text = $"{p.Bytes / 1048576} / {SetupPayloadInfo.LauncherSize / 1048576} МБ";
                    }),
                    extractCancellation.Token);
            }

            var code = await RunBackend(payload, destination, launcher, null);
            // Only exit code 1603 from the first run, when no cancel is pending, triggers the
            // WebView2 fallback and one more run.
            if (code == 1603 && !cancelling)
            {
                StageLabel.Text = "Загрузка компонента WebView2…";
                Progress.IsIndeterminate = false;
                // No size or hash is known for this download, so the signature check below is its
                // only check.
                var full = Path.Combine(work, "MicrosoftEdgeWebView2RuntimeInstallerX64.exe");
                await SetupDownload.FetchAsync(new Uri("https://go.microsoft.com/fwlink/?linkid=2124701"),
                    full, null, null,
                    new Progress<SetupTransfer>(p =>
                    {
                        Progress.IsIndeterminate = p.Total is null;
                        Progress.Value = Math.Max(Progress.Value,
                            75 + (p.Total is > 0 ? 15.0 * p.Bytes / p.Total.Value : 0));
                        DetailLabel.Text = $"WebView2 · {p.Bytes / 1048576} МБ";
                    }),
                    extractCancellation.Token);
                MicrosoftSignature.Verify(full);
                code = await RunBackend(payload, destination, launcher, full);
            }

            // 1602, or any nonzero code once a cancel was asked for, is reported as cancelled and
            // not as a failure.
            if (code == 1602 || (cancelling && code != 0))
            {
                throw new OperationCanceledException();
            }
            if (code == 1605)
            {
                throw new IOException("Закройте лаунчер RALNETEC Online и повторите установку.");
            }
            if (code != 0)
            {
                throw new IOException("Код установки: " + code
                    + ". Журнал: %LOCALAPPDATA%\\RALNETEC Online\\logs\\setup-webview2.log");
            }
            // Uses CancellationToken.None so a late cancel cannot skip the final check of the
            // installed launcher.
            if (!await SetupDownload.MatchesAsync(InstalledExe, SetupPayloadInfo.LauncherSize,
                    SetupPayloadInfo.LauncherSha256, CancellationToken.None))
            {
                throw new IOException("Файл лаунчера не прошёл проверку после установки.");
            }

            installed = true;
            Progress.IsIndeterminate = false;
            Progress.Value = 100;
            StageLabel.Text = "RALNETEC ONLINE УСТАНОВЛЕН";
            DetailLabel.Text = destination;
            PrimaryButton.Content = "ЗАПУСТИТЬ";
        }
        catch (OperationCanceledException)
        {
            Progress.IsIndeterminate = false;
            StageLabel.Text = "Установка отменена";
            DetailLabel.Text = "Можно закрыть это окно и запустить установщик позже.";
        }
        catch (Exception ex)
        {
            Progress.IsIndeterminate = false;
            StageLabel.Text = "Не удалось завершить установку";
            DetailLabel.Text = ex.Message;
            try
            {
                var log = Path.Combine(Environment.GetFolderPath(
                        Environment.SpecialFolder.LocalApplicationData),
                    "RALNETEC Online", "logs");
                Directory.CreateDirectory(log);
                // Writes the full exception with a timestamp; any failure to log is ignored so the
                // error shown stays the install error.
                File.AppendAllText(Path.Combine(log, "setup-ui.log"),
                    DateTimeOffset.Now + " " + ex + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
        finally
        {
            busy = false;
            PrimaryButton.IsEnabled = true;
            CancelButton.IsEnabled = true;
            if (!installed) PrimaryButton.Content = "ПОВТОРИТЬ";
            CancelButton.Content = "ЗАКРЫТЬ";
            // Runs on every outcome, success included, so downloaded and extracted files never
            // outlive the attempt unless deletion fails.
            Cleanup();
        }
    }

    async Task<int> RunBackend(string payload, string destination, string launcher, string? full)
    {
        // Makes a cancel between the two runs stop before a second package process starts.
        extractCancellation.Token.ThrowIfCancellationRequested();
        var start = new ProcessStartInfo(payload)
        {
            Arguments = "/S /D=" + destination,
            UseShellExecute = false,
            CreateNoWindow = true,
            WorkingDirectory = work!,
        };
        start.Environment["LORNERIA_STATE"] = stateFile!;
        // "1" or "0" tells the package whether to create a desktop shortcut.
        start.Environment["LORNERIA_DESKTOP"] = DesktopShortcut.IsChecked == true ? "1" : "0";
        start.Environment["LORNERIA_LAUNCHER"] = launcher;
        if (full != null) start.Environment["RALNETEC_WEBVIEW2_FULL"] = full;
        backend = Process.Start(start) ?? throw new IOException("Не удалось открыть установочный пакет.");
        Progress.IsIndeterminate = true;
        StageLabel.Text = "Проверяем компоненты Windows…";
        // Polls the state file every 250 ms on the UI thread until the process ends.
        while (!backend.HasExited)
        {
            UpdateProgress();
            await Task.Delay(250);
        }

        await backend.WaitForExitAsync();
        // One more read after exit picks up the package's last state.
        UpdateProgress();
        var result = backend.ExitCode;
        backend.Dispose();
        // Clearing it sends later cancel requests to the token again.
        backend = null;
        return result;
    }

    /// <summary>
    /// The backend rewrites its state file whole at each step. While a cancel is pending, the
    /// labels RequestCancel set stay.
    /// </summary>
    void UpdateProgress()
    {
        string text;
        try
        {
            // FileShare.ReadWrite and Delete let the package keep rewriting or replacing the file
            // during the read.
            using var reader = new StreamReader(new FileStream(stateFile!, FileMode.Open,
                FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
            text = reader.ReadToEnd();
        }
        // Not written yet, or being written: the next poll reads it.
        catch (IOException)
        {
            return;
        }

        foreach (var line in text.Split('\n'))
        {
            // Splits at the first '=' only, so "Detail=a=b" sets the detail to "a=b".
            var pair = line.TrimEnd('\r').Split('=', 2);
            if (pair.Length < 2) continue;
            if (pair[0] == "Stage" && !cancelling) StageLabel.Text = pair[1];
            else if (pair[0] == "Detail" && !cancelling) DetailLabel.Text = pair[1];
            else if (pair[0] == "Percent" && double.TryParse(pair[1], NumberStyles.Float,
                         CultureInfo.InvariantCulture, out var percent))
            {
                Progress.IsIndeterminate = false;
                // Percentages below the current value are ignored, so the bar never moves back.
                Progress.Value = Math.Max(Progress.Value, percent);
            }
        }
    }

    /// <summary>
    /// The result is spliced unquoted into "/S /D=", so quotes, CR, LF and NUL are rejected. A bare
    /// drive root such as "D:\" is refused, while "D:\Games\RALNETEC" passes.
    /// </summary>
    internal static string ValidateDestination(string path)
    {
        path = path.Trim();
        if (!Path.IsPathFullyQualified(path) || path.IndexOfAny(['"', '\r', '\n', '\0']) >= 0)
        {
            throw new ArgumentException("Выберите полный путь к папке установки.");
        }

        var full = Path.GetFullPath(path);
        var root = Path.GetPathRoot(full)?.TrimEnd('\\', '/');
        // Both sides are trimmed of slashes, so "D:\" (root "D:") and the share root
        // "\\srv\share\" are refused.
        if (full.TrimEnd('\\', '/').Equals(root, StringComparison.OrdinalIgnoreCase))
        {
            throw new ArgumentException("Выберите отдельную папку RALNETEC Online внутри диска.");
        }

        return full;
    }

    /// <summary>
    /// Deletes only a direct child of the temp folder with the "LorneRia-" prefix. Work stays set
    /// when deletion fails, so a later Cleanup retries it.
    /// </summary>
    void Cleanup()
    {
        // Releases a process handle that an exception in RunBackend may have left set.
        backend?.Dispose();
        backend = null;
        // The folder must sit directly in the temp path, so a changed work value cannot send a
        // recursive delete elsewhere.
        if (work != null && Path.GetDirectoryName(work)?.TrimEnd('\\')
                                              .Equals(Path.GetTempPath().TrimEnd('\\'),
                                                  StringComparison.OrdinalIgnoreCase) == true
                                          && Path.GetFileName(work).StartsWith("LorneRia-"))
        {
            try
            {
                Directory.Delete(work, true);
                work = null;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
            }
        }
    }
}

public static class MicrosoftSignature
{
    /// <summary>
    /// Sequential layout mirrors the unmanaged file-info struct WinVerifyTrust reads through the
    /// File pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct FileInfo
    {
        public uint Size;
        public nint Path;
        public nint Handle;
        public nint Subject;
    }

    /// <summary>
    /// Field order and widths mirror the native trust-data struct; Size tells the API which layout
    /// it got.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct TrustData
    {
        public uint Size;
        public nint Policy;
        public nint Sip;
        public uint Ui;
        public uint Revocation;
        public uint Choice;
        public nint File;
        public uint Action;
        public nint State;
        public nint Url;
        public uint Flags;
        public uint Context;
    }

    [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false)]
    static extern int WinVerifyTrust(nint window, ref Guid action, ref TrustData data);

    /// <summary>
    /// Throws CryptographicException when the file's signature check fails or its signer is not
    /// Microsoft Corporation; returns silently when both checks pass.
    /// </summary>
    public static void Verify(string path)
    {
        // Path and file info live in COM task memory, which the finally block frees after the
        // close call.
        var pathPointer = Marshal.StringToCoTaskMemUni(path);
        var infoPointer = Marshal.AllocCoTaskMem(Marshal.SizeOf<FileInfo>());
        Marshal.StructureToPtr(new FileInfo
        {
            Size = (uint)Marshal.SizeOf<FileInfo>(),
            Path = pathPointer,
        }, infoPointer, false);
        var action = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
        var data = new TrustData
        {
            Size = (uint)Marshal.SizeOf<TrustData>(),
            Ui = 2, // WTD_UI_NONE
            Choice = 1, // WTD_CHOICE_FILE
            File = infoPointer,
            Action = 1, // WTD_STATEACTION_VERIFY
            Flags = 0x00001000, // WTD_CACHE_ONLY_URL_RETRIEVAL
        };
        try
        {
            // Any nonzero result is an error code shown in the message as eight hex digits.
            var result = WinVerifyTrust(IntPtr.Zero, ref action, ref data);
            if (result != 0) throw new CryptographicException(
                "Не удалось проверить подпись Microsoft (0x" + result.ToString("X8") + ").");
            using var certificate = new X509Certificate2(
                X509Certificate.CreateFromSignedFile(path));
            // The trailing comma makes "Microsoft Corporation" the whole CN value and not just a
            // prefix of it.
            if (!certificate.Subject.StartsWith("CN=Microsoft Corporation,", StringComparison.Ordinal))
            {
                throw new CryptographicException("Файл подписан другим издателем.");
            }
        }
        finally
        {
            // A second call with the close action frees the state the verify call kept in
            // data.State.
            data.Action = 2; // WTD_STATEACTION_CLOSE
            WinVerifyTrust(IntPtr.Zero, ref action, ref data);
            Marshal.FreeCoTaskMem(infoPointer);
            Marshal.FreeCoTaskMem(pathPointer);
        }
    }
}
