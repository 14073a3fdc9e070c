// Stand-in for the setup backend that the setup window embeds as payload.setup: the real
// backend is not part of this project. It does the steps the window hands it, through the
// command line "/S /D=<folder>" and the environment, and reports them in the state file.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace LorneRia.Backend;

static class Program
{
    const string Product = "RALNETEC Online";
    // The WebView2 runtime's EdgeUpdate client key; its "pv" value is the installed version.
    const string WebView2Client = @"Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";

    static string? state;
    static bool silent;

    static int Main()
    {
        try
        {
            // The folder is unquoted and may hold spaces, so it is all that follows /D=.
            var line = Environment.CommandLine;
            var at = line.IndexOf(" /D=", StringComparison.Ordinal);
            if (at < 0) throw new ArgumentException("Не указана папка установки (/D=).");
            silent = line.Substring(0, at).EndsWith(" /S", StringComparison.Ordinal);
            state = Need("LORNERIA_STATE");
            return Install(line.Substring(at + 4).Trim());
        }
        catch (OperationCanceledException)
        {
            return 1602;
        }
        catch (Exception ex)
        {
            Log(ex.ToString());
            return 1;
        }
    }

    static int Install(string folder)
    {
        Step(70, "Проверяем компоненты Windows…", "WebView2 Runtime");
        if (Process.GetProcessesByName(Product).Length > 0) return 1605;
        if (!WebView2Installed())
        {
            var full = Environment.GetEnvironmentVariable("RALNETEC_WEBVIEW2_FULL");
            if (string.IsNullOrEmpty(full))
            {
                Log("WebView2 Runtime не найден; нужен его установщик (RALNETEC_WEBVIEW2_FULL).");
                return 1603;
            }

            Step(90, "Устанавливаем WebView2 Runtime…", Path.GetFileName(full));
            try
            {
                using var installer = Process.Start(new ProcessStartInfo(full, "/silent /install")
                    { UseShellExecute = false })!;
                installer.WaitForExit();
                if (installer.ExitCode != 0) throw new IOException("Код установщика WebView2: " + installer.ExitCode);
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                return 1603;
            }
        }

        var exe = Path.Combine(folder, "Launcher", Product + ".exe");
        Step(92, "Копируем лаунчер…", exe);
        Directory.CreateDirectory(Path.GetDirectoryName(exe)!);
        File.Copy(Need("LORNERIA_LAUNCHER"), exe, true);
        if (Environment.GetEnvironmentVariable("LORNERIA_DESKTOP") == "1")
        {
            var desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            var shortcut = Path.Combine(desktop, Product + ".url");
            Step(96, "Создаём ярлык на рабочем столе…", shortcut);
            Directory.CreateDirectory(desktop);
            File.WriteAllText(shortcut, "[InternetShortcut]\r\nURL=" + new Uri(exe).AbsoluteUri
                + "\r\nIconFile=" + exe + "\r\nIconIndex=0\r\n", Encoding.Default);
        }

        // The setup window reads InstallDir back as the next install's folder.
        Step(98, "Сохраняем настройки…", folder);
        Registry.SetValue(@"HKEY_CURRENT_USER\Software\" + Product, "InstallDir", folder);
        Step(100, "Готово", folder);
        return 0;
    }

    static bool WebView2Installed()
    {
        foreach (var key in new[]
                 {
                     @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\" + WebView2Client,
                     @"HKEY_CURRENT_USER\Software\" + WebView2Client,
                 })
        {
            var version = Registry.GetValue(key, "pv", null) as string;
            if (!string.IsNullOrEmpty(version) && version != "0.0.0.0") return true;
        }

        return false;
    }

    /// <summary>
    /// Rewrites the state file whole. A ".cancel" file beside it, which the window writes, ends
    /// the install before the next step.
    /// </summary>
    static void Step(int percent, string stage, string detail)
    {
        if (File.Exists(state + ".cancel")) throw new OperationCanceledException();
        if (!silent) Console.WriteLine(percent + "% " + stage + " " + detail);
        var bytes = new UTF8Encoding(false).GetBytes(
            "[Progress]\r\nStage=" + stage + "\r\nDetail=" + detail + "\r\nPercent=" + percent + "\r\n");
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                // No sharing, so the window never reads half a file: it waits for its next poll.
                using var file = new FileStream(state!, FileMode.Create, FileAccess.Write, FileShare.None);
                file.Write(bytes, 0, bytes.Length);
                return;
            }
            catch (IOException) when (attempt < 20)
            {
                // The window holds the file open while it reads it.
                Thread.Sleep(50);
            }
        }
    }

    static string Need(string name)
        => Environment.GetEnvironmentVariable(name) ?? throw new ArgumentException(name + " не задан.");

    /// <summary>
    /// The window names this log in its error message for every failed install.
    /// </summary>
    static void Log(string message)
    {
        try
        {
            var logs = Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData), Product, "logs");
            Directory.CreateDirectory(logs);
            File.AppendAllText(Path.Combine(logs, "setup-webview2.log"),
                DateTimeOffset.Now + " " + message + Environment.NewLine);
        }
        catch (Exception)
        {
        }
    }
}
