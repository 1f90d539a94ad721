using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.Controller;

namespace Zennorio.Tests
{
    public class GuiTests
    {
        // Program.Main runs through the splash, registry and content types to the main window, which opens
        // a new project; nothing on the way ends in error.txt or an error report. "Software render only" is ticked
        // in the options and stays so. Closing the window ends the run normally: the crash flag is removed and the
        // setting the start wrote is in AppSettings.xml.
        [Fact]
        public void ProgramStartsToMainWindowWithNewProject()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gui_" + Path.GetRandomFileName())).FullName;
            var projects = Path.Combine(dir, "projects");
            var settingsPath = Path.Combine(dir, "AppSettings.xml");
            File.Copy(Path.Combine(Path.GetDirectoryName(new System.Uri(typeof(Program).Assembly.CodeBase).LocalPath), "AppSettings.xml"), settingsPath);
            var settings = Settings(settingsPath);
            settings.SoftwareRenderOnly = true;
            settings.FlushToFile();
            using (var p = StartProgram(dir, "")) {
                try {
                    // MainForm.OnShown writes the crash flag, then the new project gets its extraction folder.
                    for (int i = 0; i < 900 && !p.HasExited
                        && !(File.Exists(Path.Combine(dir, "crashflag.txt")) && Directory.Exists(projects) && Directory.GetDirectories(projects).Any()); i++)
                        Thread.Sleep(100);
                    Thread.Sleep(2000);
                    Assert.False(p.HasExited);
                    Assert.True(Directory.GetDirectories(projects).Any());
                    Assert.False(File.Exists(Path.Combine(dir, "error.txt")));
                    Assert.False(Directory.Exists(Path.Combine(dir, "ErrorReport")) && Directory.EnumerateFileSystemEntries(Path.Combine(dir, "ErrorReport")).Any());

                    CloseWindow("ArborSonic3D");
                    Assert.True(p.WaitForExit(60000));
                    Assert.False(File.Exists(Path.Combine(dir, "crashflag.txt")));
                    Assert.Contains("SerialPortTimeRowReader", File.ReadAllText(settingsPath));
                    Assert.True(Settings(settingsPath).SoftwareRenderOnly);
                }
                finally {
                    if (!p.HasExited)
                        p.Kill();
                }
            }
        }

        // A file given to a second copy goes to the running first copy, which opens it in a new tab (its own
        // extraction folder beside the new project's); the second copy exits at once.
        [Fact]
        public void SecondCopyForwardsItsFileToFirstCopy()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gui_" + Path.GetRandomFileName())).FullName;
            var projects = Path.Combine(dir, "projects");
            var file = Path.Combine(dir, "forwarded.f3d");
            using (var locked = FileLocker.Lock(file, FileMode.Create))
                ProjectController.SaveProjectContent__Locked(locked, ProjectController.New__UIThread(TestApp.Registry, new Gui.TabPage()).Content, isAutoSave: false);
            using (var first = StartProgram(dir, "")) {
                try {
                    for (int i = 0; i < 900 && !first.HasExited && !(Directory.Exists(projects) && Directory.GetDirectories(projects).Length == 1); i++)
                        Thread.Sleep(100);
                    using (var second = StartProgram(dir, "\"" + file + "\"")) {
                        Assert.True(second.WaitForExit(60000));
                        for (int i = 0; i < 300 && Directory.GetDirectories(projects).Length < 2; i++)
                            Thread.Sleep(100);
                        Assert.Equal(2, Directory.GetDirectories(projects).Length);
                        Assert.False(first.HasExited);
                    }
                }
                finally {
                    if (!first.HasExited)
                        first.Kill();
                }
            }
        }

        // The settings file as the program reads it.
        private static AppSettings Settings(string path)
        {
            var settings = new AppSettings(path);
            new OldCommon.Module.Registry().Register(settings);
            return settings;
        }

        // Asks each window whose title starts so to close, as a desktop's close button does (WM_DELETE_WINDOW).
        private static void CloseWindow(string titleStart)
        {
            IntPtr display = XOpenDisplay(null);
            XQueryTree(display, XDefaultRootWindow(display), out _, out _, out IntPtr children, out int count);
            for (int i = 0; i < count; i++) {
                IntPtr window = Marshal.ReadIntPtr(children, i * IntPtr.Size), name;
                if (XFetchName(display, window, out name) == 0 || !Marshal.PtrToStringAnsi(name).StartsWith(titleStart))
                    continue;
                // an XClientMessageEvent in an XEvent: type, serial, send_event, display, window, message_type, format, data
                var message = new IntPtr[24];
                message[0] = (IntPtr)33;
                message[3] = display;
                message[4] = window;
                message[5] = XInternAtom(display, "WM_PROTOCOLS", false);
                message[6] = (IntPtr)32;
                message[7] = XInternAtom(display, "WM_DELETE_WINDOW", false);
                XSendEvent(display, window, false, IntPtr.Zero, message);
            }
            XCloseDisplay(display);
        }

        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
        [DllImport("libX11.so.6")] private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);
        [DllImport("libX11.so.6")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, IntPtr[] message);
        [DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);

        // The built program with the given arguments; its temporary folder (where the copies of the program find
        // each other off Windows) is the test's own folder, apart from other runs on this machine.
        private static Process StartProgram(string dir, string arguments)
        {
            var psi = new ProcessStartInfo("mono", "\"" + new System.Uri(typeof(Program).Assembly.CodeBase).LocalPath + "\" -writableDir \"" + dir + "\" " + arguments) { UseShellExecute = false };
            psi.EnvironmentVariables["TMPDIR"] = dir;
            // the code's own variable that skips the disclaimer
            psi.EnvironmentVariables[ProjectUpload.UploadId.CreatorIdEnvironmentVariable] = "gui-test";
            return Process.Start(psi);
        }
    }
}
