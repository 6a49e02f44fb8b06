/*
 * Tests the ExFile helpers on real folders. It covers DirUtil's listing, wildcard matching and
 * date-based deletion, FileUtil's unique names and move and copy options, DirMonitor's stability
 * check, and the naming and size helpers. Each folder test builds its tree in a TempDir.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DRADAVO.ExFile;
using Xunit;

namespace DRADAVO.Tests.ExFile
{
	public class DirUtilTests
	{
		[Fact]
		public void GetFilesListsMatchingFilesInSubfoldersAndLeavesOutExcludedAttributes()
		{
			using (var dir = new TempDir())
			{
				dir.File("a.jpg");
				dir.File(Path.Combine("sub", "b.JPG"));
				dir.File("c.doc");
				string ro = dir.File("d.jpg");
				File.SetAttributes(ro, FileAttributes.ReadOnly);

				// Matching ignores case, so b.JPG in sub counts; d.jpg is read-only and left out
				// by default.
				string[] names = DirUtil.GetFiles(dir.Path, new[] { "*.jpg" }, true).Select(f => f.Name).OrderBy(n => n).ToArray();
				Assert.Equal(new[] { "a.jpg", "b.JPG" }, names);
				// Without recursion, only a.jpg in the top folder is left.
				Assert.Single(DirUtil.GetFiles(dir.Path, new[] { "*.jpg" }, false));
				// Passing 0 excludes no attributes, so the read-only d.jpg is listed too, making 3
				// files.
				Assert.Equal(3, DirUtil.GetFiles(dir.Path, new[] { "*.jpg" }, true, 0).Length);
				// Clearing ReadOnly again lets the temporary folder be deleted afterwards.
				File.SetAttributes(ro, FileAttributes.Normal);
			}
		}

		[Fact]
		public void GetDirectoriesDescendsOnlyIntoMatchingFolders()
		{
			using (var dir = new TempDir())
			{
				Directory.CreateDirectory(Path.Combine(dir.Path, "in", "inner"));
				Directory.CreateDirectory(Path.Combine(dir.Path, "out", "inside"));
				string[] names = DirUtil.GetDirectories(new DirectoryInfo(dir.Path), new[] { "in*" }, true, 0).Select(d => d.Name).OrderBy(n => n).ToArray();
				// inside also starts with "in", but it sits under out, which does not match, so
				// the search never reaches it.
				Assert.Equal(new[] { "in", "inner" }, names);
			}
		}

		/// <summary>
		/// Matching ignores case, needs the whole extension and requires the dot; "*.*" matches a
		/// name without any dot, and a trailing dot in the pattern matches a name with no
		/// extension.
		/// </summary>
		[Theory]
		[InlineData("*.txt", "a.txt", true)]
		[InlineData("*.txt", "A.TXT", true)]
		[InlineData("*.txt", "a.txt.bak", false)]
		[InlineData("*.txt", "a.doc", false)]
		[InlineData("*.txt", "atxt", false)]
		[InlineData("*.*", "README", true)]
		[InlineData("a?c", "abc", true)]
		[InlineData("abc.", "abc", true)]
		public void FilePatternMatchFollowsTheWildcardRules(string pattern, string name, bool expected)
		{
			Assert.Equal(expected, DirUtil.FilePatternMatch(pattern, name));
		}

		[Fact]
		public void FilePatternsMatchNeedsOneMatchAndAnEmptyListMatchesNothing()
		{
			Assert.True(DirUtil.FilePatternsMatch(new[] { "*.doc", "*.jpg" }, "x.jpg"));
			// An empty pattern list matches nothing rather than everything.
			Assert.False(DirUtil.FilePatternsMatch(new string[0], "x.jpg"));
		}

		[Fact]
		public void PathExistsAndAbsolutePath()
		{
			using (var dir = new TempDir())
			{
				Assert.True(DirUtil.PathExists(dir.Path));
				// An empty path does not count as existing.
				Assert.False(DirUtil.PathExists(""));
				Assert.False(DirUtil.PathExists(Path.Combine(dir.Path, "nope")));
			}
			// AbsolutePath adds a trailing backslash only when one is missing.
			Assert.Equal(@"C:\a\", DirUtil.AbsolutePath(@"C:\a"));
			Assert.Equal(@"C:\a\", DirUtil.AbsolutePath(@"C:\a\"));
		}

		[Fact]
		public void DeleteFilesBeforeADateKeepsNewerFilesAndFolders()
		{
			using (var dir = new TempDir())
			{
				string old = dir.File(Path.Combine("sub", "old.txt"));
				string fresh = dir.File("new.txt");
				File.SetLastWriteTime(old, DateTime.Now.AddDays(-10));
				// Only the file dated 10 days back is older than the 5-day cut-off; the sub folder
				// it leaves empty is kept.
				DirUtil.DeleteFilesModifiedBefore(dir.Path, DateTime.Now.AddDays(-5));
				Assert.False(File.Exists(old));
				Assert.True(File.Exists(fresh));
				Assert.True(Directory.Exists(Path.Combine(dir.Path, "sub")));

				// A cut-off one minute ahead is later than every creation time, so the remaining
				// file goes too.
				DirUtil.DeleteFilesCreatedBefore(dir.Path, DateTime.Now.AddMinutes(1));
				Assert.False(File.Exists(fresh));
			}
		}
	}

	public class FileUtilTests
	{
		[Fact]
		public void UniqueFilenameHashCountsUpUntilTheNameIsFree()
		{
			using (var dir = new TempDir())
			{
				string a = Path.Combine(dir.Path, "a.txt");
				// A free name comes back unchanged.
				Assert.Equal(a, FileUtil.UniqueFilenameHash(a));
				dir.File("a.txt");
				dir.File("a#1.txt");
				// a.txt and a#1.txt are taken, so the count goes on to #2, placed before the
				// extension.
				Assert.Equal(Path.Combine(dir.Path, "a#2.txt"), FileUtil.UniqueFilenameHash(a));
			}
		}

		[Fact]
		public void MoveHonoursEachDestinationOption()
		{
			using (var dir = new TempDir())
			{
				string dst = dir.File("dst.txt", "old");

				string src = dir.File("src.txt", "new");
				string target = dst;
				// With no option, an existing destination makes the move fail.
				Assert.ThrowsAny<IOException>(() => FileUtil.Move(src, ref target, ExDestFileOption.none));

				target = dst;
				// renameSource moves the source under the next free name and reports it back
				// through target, leaving the existing file alone.
				FileUtil.Move(src, ref target, ExDestFileOption.renameSource);
				Assert.Equal(Path.Combine(dir.Path, "dst#1.txt"), target);
				Assert.Equal("old", File.ReadAllText(dst));

				src = dir.File("src.txt", "newer");
				target = dst;
				// renameDestination moves the existing file aside first; #1 is taken, so it
				// becomes dst#2.txt, and the source takes the original name.
				FileUtil.Move(src, ref target, ExDestFileOption.renameDestination);
				Assert.Equal("newer", File.ReadAllText(dst));
				Assert.Equal("old", File.ReadAllText(Path.Combine(dir.Path, "dst#2.txt")));

				src = dir.File("src.txt", "newest");
				target = dst;
				// overwrite replaces the destination, and the source no longer exists.
				FileUtil.Move(src, ref target, ExDestFileOption.overwrite);
				Assert.Equal("newest", File.ReadAllText(dst));
				Assert.False(File.Exists(src));
			}
		}

		[Fact]
		public void CopyKeepsTheSource()
		{
			using (var dir = new TempDir())
			{
				string src = dir.File("src.txt", "new");
				string dst = dir.File("dst.txt", "old");
				FileUtil.Copy(src, dst, ExDestFileOption.overwrite);
				Assert.Equal("new", File.ReadAllText(dst));
				Assert.True(File.Exists(src));
			}
		}
	}

	public class DirMonitorTests
	{
		[Fact]
		public void StableOnlyAfterTheDurationWithoutChange()
		{
			using (var dir = new TempDir())
			{
				dir.File("a.txt");
				var monitor = new DirMonitor(dir.Path);
				// The first check cannot report stability, even for a zero duration.
				Assert.False(monitor.CheckStableFor(TimeSpan.Zero));
				Thread.Sleep(50);
				// After 50 ms without change, a 20 ms stability requirement is met.
				Assert.True(monitor.CheckStableFor(TimeSpan.FromMilliseconds(20)));
				dir.File("b.txt");
				// A new file counts as a change, so the folder is no longer stable.
				Assert.False(monitor.CheckStableFor(TimeSpan.Zero));
			}
		}
	}

	public class NamingTests
	{
		[Fact]
		public void ByteCalculatorRoundsUpWholeUnits()
		{
			// Integer sizes round up to whole units, so 1 byte is 1 KB and 1025 bytes is 2; the
			// double form gives exact fractions, as 1536 / 1024 = 1.5.
			Assert.Equal(1, ByteCalculator.KB(1L));
			Assert.Equal(2, ByteCalculator.KB(1025L));
			Assert.Equal(1.5, ByteCalculator.KB(1536d));
			// 1048577 is one byte over 1 MB, so it rounds up to 2.
			Assert.Equal(2, ByteCalculator.MB(1048577L));
		}

		[Fact]
		public void TORTEBEXFilenameRoundTrip()
		{
			string name = TORTEBEXFilenaming.DRADAVOFilename(42, "abc", ".txt", 5);
			// The ID is padded to eight digits and the other number to three.
			Assert.Equal("TORTEBEX-005-abc-00000042.txt", name);
			Assert.True(TORTEBEXFilenaming.IsDRADAVOFilename(name));
			Assert.Equal(42, TORTEBEXFilenaming.GetDRADAVOFilenameID(name));
			Assert.False(TORTEBEXFilenaming.IsDRADAVOFilename("photo.txt"));
			// A name not in this form yields no ID and throws a FormatException.
			Assert.ThrowsAny<FormatException>(() => TORTEBEXFilenaming.GetDRADAVOFilenameID("photo.txt"));
		}
	}
}
