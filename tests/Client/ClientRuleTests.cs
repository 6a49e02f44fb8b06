/*
 * Exercises the client's background jobs, log listeners and display parts against real temporary
 * folders and live objects. The file tests build a tree with TempDir, whose File helper writes "x"
 * unless given other content and creates folders on the way. Each then runs one task's Execute and
 * checks what is left on disk. The timing tests sleep past a 200 ms pause or interval to show that
 * a task runs again only once that time has passed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DRADAVO.Client;
using DRADAVO.Client.Application;
using DRADAVO.Client.Application.Helpers;
using DRADAVO.Client.Application.TraceListeners;
using DRADAVO.Client.graphics;
using DRADAVO.Client.UserControls;
using SingleInstance;
using Xunit;

namespace DRADAVO.Tests.Client
{
	public class BackgroundTaskTests
	{
		[Fact]
		public void FileMoverMovesMatchingFilesButNotEmptyOrTmpOnes()
		{
			using (var dir = new TempDir())
			{
				string src = Path.Combine(dir.Path, "src"), dst = Path.Combine(dir.Path, "dst");
				dir.File(Path.Combine("src", "a.jpg"));
				dir.File(Path.Combine("src", "sub", "b.txt"));
				dir.File(Path.Combine("src", "c.doc"));
				// d.tmp.jpg matches *.jpg but is written empty, and the check below expects it to
				// stay where it is.
				dir.File(Path.Combine("src", "d.tmp.jpg"), "");
				// e.jpg.tmp ends in .tmp and matches neither pattern, so it also stays behind.
				dir.File(Path.Combine("src", "e.jpg.tmp"));
				string old = dir.File(Path.Combine("dst", "a.jpg"), "older");
				// The read-only older copy in dst must not block the move: the assertion below
				// expects the source's "x" in its place.
				File.SetAttributes(old, FileAttributes.ReadOnly);

				new FileMover(src, dst, new[] { "*.jpg", "*.txt" }, false).Execute();
				Assert.Equal("x", File.ReadAllText(Path.Combine(dst, "a.jpg")));
				// b.txt lands under dst\sub, so the subfolder layout is kept.
				Assert.True(File.Exists(Path.Combine(dst, "sub", "b.txt")));
				Assert.Equal(new[] { "c.doc", "d.tmp.jpg", "e.jpg.tmp" }, Directory.GetFiles(src).Select(Path.GetFileName).OrderBy(n => n).ToArray());
			}
		}

		[Fact]
		public void FileMoverWaitsForAStableFolder()
		{
			using (var dir = new TempDir())
			{
				dir.File(Path.Combine("src", "a.jpg"));
				// With the last argument true the mover waits for a stable source folder; one
				// written just now is not stable, so the first Execute moves nothing.
				var mover = new FileMover(Path.Combine(dir.Path, "src"), Path.Combine(dir.Path, "dst"), new[] { "*.jpg" }, true);
				mover.Execute();
				Assert.True(File.Exists(Path.Combine(dir.Path, "src", "a.jpg")));
			}
		}

		[Fact]
		public void FolderCleanupDeletesCleanPatternsAndEmptyFolders()
		{
			using (var dir = new TempDir())
			{
				dir.File("old.bak");
				dir.File("keep.jpg");
				dir.File(Path.Combine("full", "x.jpg"));
				Directory.CreateDirectory(Path.Combine(dir.Path, "empty", "inner"));
				// *.bak files are deleted and *.jpg ones kept; "empty" and its empty child "inner"
				// are removed, while "full" stays because it still holds x.jpg.
				new FolderCleanup(dir.Path, new[] { "*.jpg" }, new[] { "*.bak" }, false).Execute();
				Assert.Equal(new[] { "keep.jpg" }, Directory.GetFiles(dir.Path).Select(Path.GetFileName).ToArray());
				Assert.Equal(new[] { "full" }, Directory.GetDirectories(dir.Path).Select(Path.GetFileName).ToArray());
			}
		}

		[Fact]
		public void BackupCleanupDeletesFilesOlderThanTheBackupDays()
		{
			using (var dir = new TempDir())
			{
				dir.File(Path.Combine("sub", "today.txt"));
				// A one-day cut-off lies before today, so a file written just now survives.
				new BackupCleanup(dir.Path, 1).Execute();
				Assert.True(File.Exists(Path.Combine(dir.Path, "sub", "today.txt")));
				// with 0 days the cut-off is this midnight, so today's files count as old; the folder
				// made after it stays
				new BackupCleanup(dir.Path, 0).Execute();
				Assert.Empty(Directory.GetFiles(dir.Path, "*", SearchOption.AllDirectories));
				Assert.True(Directory.Exists(Path.Combine(dir.Path, "sub")));
			}
		}

		/// <summary>
		/// Counts its own runs so that the gating in ExecutePaused can be checked without any other
		/// effect.
		/// </summary>
		class Counter : BackgroundTask
		{
			public int Runs;
			public override void Execute() { Runs++; }
		}

		[Fact]
		public void ExecutePausedWaitsThePauseBetweenRuns()
		{
			var task = new Counter { Pause = TimeSpan.FromMilliseconds(200) };
			task.ExecutePaused();
			// Called again at once, well within the 200 ms pause, so it does not run.
			task.ExecutePaused();
			Assert.Equal(1, task.Runs);
			// Sleeping 300 ms outlasts the pause and lets the next call run.
			Thread.Sleep(300);
			task.ExecutePaused();
			Assert.Equal(2, task.Runs);
		}

		[Fact]
		public void TimerTaskRules()
		{
			// A 200 ms interval with the immediate flag: the first Execute fires at once, and the
			// next fires only after the interval.
			var immediate = new TimerTask(200, true);
			Assert.True(immediate.Execute());
			Assert.False(immediate.Execute());
			Thread.Sleep(300);
			Assert.True(immediate.Execute());

			// Without the immediate flag the first hour has not passed, so nothing fires.
			Assert.False(new TimerTask(TimeSpan.FromHours(1), false).Execute());
			var hourly = new TimerTask(true);
			// This instance fires only once Enabled is set, and after firing it stays quiet on the
			// next call.
			Assert.False(hourly.Execute());
			hourly.Enabled = true;
			Assert.True(hourly.Execute());
			Assert.False(hourly.Execute());
		}
	}

	public class LogAndDisplayTests
	{
		[Fact]
		public void TrailingListenerTrimsTwentyFiveLinesAtATime()
		{
			var listener = new TrailingTraceListener(2);
			for (int i = 0; i < 28; i++)
				listener.WriteLine("line " + i);
			listener.Write("partial");
			Assert.Equal(28, listener.GetText().Split('\n').Length);
			// Changed reads false here, after GetText and a Write that ends no line; the next
			// WriteLine sets it again.
			Assert.False(listener.Changed);
			listener.WriteLine("line 28");
			Assert.True(listener.Changed);
			Assert.Equal("line 25\r\nline 26\r\nline 27\r\nline 28", listener.GetText());
		}

		[Fact]
		public void FlatFileListenerWritesTheDaysFileAndPurgesOldOnes()
		{
			using (var dir = new TempDir())
			{
				// Dated files named like the listener's own output: one older than the 10 passed
				// below, and one within it.
				string old = dir.File("Client " + DateTime.Now.AddDays(-12).ToString("yyyy-MM-dd") + ".log");
				string recent = dir.File("Client " + DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd") + ".log");
				// Given Client.log, the listener writes to a file with today's date in its name,
				// as the path checked below shows.
				var listener = new FlatFileTraceListener(Path.Combine(dir.Path, "Client.log"), 10);
				listener.WriteLine("hello");
				listener.Flush();
				listener.Close();
				string today = Path.Combine(dir.Path, "Client " + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
				Assert.Equal("hello" + Environment.NewLine, File.ReadAllText(today));
				// At 12 days that file is past the limit of 10 and was purged; the 3-day-old one
				// remains.
				Assert.False(File.Exists(old));
				Assert.True(File.Exists(recent));
			}
		}

		[Fact]
		public void ProgressPanelShowsTotalsAndKeepsTheLastFiguresWhenInactive()
		{
			var progress = new FTPTaskProgress { Active = true, TotalCount = 2, CurrentCount = 1, CurrentFilename = "a.jpg" };
			// 2048 of 4096 bytes is shown as 2 / 4 KB in the label and as 50 on the bar.
			progress.TotalProgress.Start(0, 4096);
			progress.TotalProgress.Progress(2048, 4096);
			using (var panel = new UCFTPProgress())
			{
				panel.UpdateProgress(progress);
				Func<string, string> text = name => panel.Controls.Find(name, true)[0].Text;
				// Only the start of the label is compared, because what follows the open
				// parenthesis is not fixed by this test.
				Assert.StartsWith("Total: 1 of 2  •  2 / 4 KB (", text("lblTotal"));
				Assert.Equal("Filename: \"a.jpg\"", text("lblFilename"));
				Assert.Equal(50, ((DevExpress.XtraEditors.ProgressBarControl)panel.Controls.Find("pbTotal", true)[0]).Position);

				// Once the progress is inactive, the panel stops taking new figures, so the
				// changed file name never shows.
				progress.Active = false;
				panel.UpdateProgress(progress);
				progress.CurrentFilename = "b.jpg";
				panel.UpdateProgress(progress);
				Assert.Equal("Filename: \"a.jpg\"", text("lblFilename"));
			}
		}

		[Fact]
		public void BusyIconTurnsThroughEightFrames()
		{
			var icon = new RotatingIcon();
			// Nine calls to Next; with eight frames, the ninth wraps round to the first.
			var frames = Enumerable.Range(0, 9).Select(i => icon.Next).ToArray();
			// Assert.Same checks that it is the same object, not an equal copy.
			Assert.Same(frames[0], frames[8]);
		}

		[Fact]
		public void OnlyTheFirstProgramInstanceIsSingle()
		{
			// A GUID in the name keeps other runs and tests from holding the same instance name.
			string name = "DRADAVO.Tests." + Guid.NewGuid();
			using (var first = new SingleProgramInstance(name))
			{
				Assert.True(first.IsSingleInstance);
				// While the first holder is still alive, a second one with the same name is not
				// single.
				using (var second = new SingleProgramInstance(name))
					Assert.False(second.IsSingleInstance);
			}
		}
	}
}
