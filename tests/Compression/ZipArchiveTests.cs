/*
 * Tests ZipArchive end to end: building archives from files and folders, reading them back, and
 * testing, extracting and removing entries. It also covers the Filter, Progress and Fail events.
 * Where possible the external zip and unzip tools check the result through Run, so the archives
 * must also satisfy another implementation. Names flattens entry names to sorted forward-slash
 * paths, while IndexOf lookups use the platform separator, as the entries are stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MivoTix.Compression;
using Xunit;

namespace DRADAVO.Tests.Compression
{
	public class ZipArchiveTests
	{
		/// <summary>
		/// Starts an external tool in the given folder and fails the test, with the tool's standard
		/// output as the message, when the exit code is not zero.
		/// </summary>
		static string Run(string file, string args, string dir)
		{
			var psi = new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
			using (var p = Process.Start(psi))
			{
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				Assert.True(p.ExitCode == 0, output);
				return output;
			}
		}

		static string[] Names(ZipArchive archive)
		{
			return archive.Entries.Cast<ZipEntry>().Select(e => e.FileName.Replace('\\', '/')).OrderBy(n => n).ToArray();
		}

		[Fact]
		public void CreateListTestExtractAndRemove()
		{
			using (var dir = new TempDir())
			{
				string big = dir.File("big.txt", string.Concat(Enumerable.Repeat("compressible line\n", 500)));
				string empty = dir.File("empty.bin", "");
				dir.File(Path.Combine("folder", "a.txt"), "alpha");
				dir.File(Path.Combine("folder", "sub", "b.txt"), "beta");
				string zip = Path.Combine(dir.Path, "out.zip");

				using (var archive = new ZipArchive(zip))
				{
					// Add returns how many entries it created: 1 for a single file.
					Assert.Equal(1, archive.Entries.Add(new ZipEntry(big)));
					// The empty file is stored without compression.
					archive.Entries.Add(new ZipEntry(empty, CompressionLevel.None));
					// Adding the folder recursively gives 4 entries: folder, a.txt, sub and b.txt.
					Assert.Equal(4, archive.Entries.Add(new ZipEntry(Path.Combine(dir.Path, "folder")), true));
				}
				// unzip -t checks every entry's data, so a broken archive fails here.
				Run("unzip", "-t out.zip", dir.Path);

				using (var archive = new ZipArchive(zip))
				{
					Assert.Equal(new[] { "big.txt", "empty.bin", "folder/", "folder/a.txt", "folder/sub/", "folder/sub/b.txt" }, Names(archive));
					ZipEntry bigEntry = archive.Entries[archive.Entries.IndexOf("big.txt")];
					Assert.Equal(ZipCompressionMethod.Deflated, bigEntry.CompressionMethod);
					// 500 copies of an 18-byte line, 9000 bytes in all, must compress to less.
					Assert.True(bigEntry.CompressedSize < bigEntry.UncompressedSize);
					foreach (ZipEntry entry in archive.Entries)
						Assert.True(archive.Entries.Test(entry));

					string outDir = Path.Combine(dir.Path, "x");
					ZipEntry folder = archive.Entries[archive.Entries.IndexOf("folder" + Path.DirectorySeparatorChar)];
					// The true flag extracts the folder with everything under it, which is why
					// sub\b.txt appears.
					archive.Entries.ExtractTo(folder, outDir, true);
					archive.Entries.ExtractTo(bigEntry, outDir);
					Assert.Equal("beta", File.ReadAllText(Path.Combine(outDir, "folder", "sub", "b.txt")));
					Assert.Equal(File.ReadAllBytes(big), File.ReadAllBytes(Path.Combine(outDir, "big.txt")));

					// The removal happens before the archive is disposed, and the reopened archive
					// no longer lists the entry.
					archive.Entries.Remove(bigEntry);
				}

				long before = new FileInfo(big).Length;
				using (var archive = new ZipArchive(zip))
				{
					Assert.DoesNotContain("big.txt", Names(archive));
					string outDir = Path.Combine(dir.Path, "y");
					foreach (ZipEntry entry in archive.Entries)
						archive.Entries.ExtractTo(entry, outDir);
					Assert.Equal("alpha", File.ReadAllText(Path.Combine(outDir, "folder", "a.txt")));
					// An entry with no data extracts to a zero-length file.
					Assert.Equal(0, new FileInfo(Path.Combine(outDir, "empty.bin")).Length);
				}
				Run("unzip", "-t out.zip", dir.Path);
			}
		}

		[Fact]
		public void ReadsAnArchiveMadeByZip()
		{
			using (var dir = new TempDir())
			{
				dir.File(Path.Combine("d", "one.txt"), string.Concat(Enumerable.Repeat("one ", 300)));
				dir.File(Path.Combine("d", "two.txt"), "two");
				// zip -r adds the folder d itself as an entry, ahead of its two files.
				Run("zip", "-r -q made.zip d", dir.Path);

				using (var archive = new ZipArchive(Path.Combine(dir.Path, "made.zip")))
				{
					Assert.Equal(new[] { "d/", "d/one.txt", "d/two.txt" }, Names(archive));
					ZipEntry folder = archive.Entries[archive.Entries.IndexOf("d" + Path.DirectorySeparatorChar)];
					// Test with true also tests what lies under the folder.
					Assert.True(archive.Entries.Test(folder, true));
					archive.Entries.ExtractTo(folder, Path.Combine(dir.Path, "x"), true);
				}
				Assert.Equal(File.ReadAllText(Path.Combine(dir.Path, "d", "one.txt")), File.ReadAllText(Path.Combine(dir.Path, "x", "d", "one.txt")));
			}
		}

		[Fact]
		public void TestFailsOnCorruptData()
		{
			using (var dir = new TempDir())
			{
				string file = dir.File("a.txt", "stored text");
				var stream = new MemoryStream();
				// The bytes are taken right after Add, with the archive still open, and they are
				// enough to read the archive back.
				var archive = new ZipArchive(stream);
				archive.Entries.Add(new ZipEntry(file, CompressionLevel.None));
				byte[] bytes = stream.ToArray();
				// Offset 35 is the 30 fixed bytes of the local header plus the 5-byte name, so
				// flipping that byte damages the stored text and Test must report it.
				bytes[30 + "a.txt".Length] ^= 0xFF;

				archive = new ZipArchive(new MemoryStream(bytes));
				Assert.False(archive.Entries.Test(archive.Entries[0]));
			}
		}

		[Fact]
		public void AnUnseekableStreamGetsDataDescriptors()
		{
			using (var dir = new TempDir())
			{
				string file = dir.File("a.txt", string.Concat(Enumerable.Repeat("abc", 100)));
				var inner = new MemoryStream();
				// The wrapper can neither seek nor read, so sizes and CRC cannot be written back
				// into the local header.
				using (var archive = new ZipArchive(new ForwardOnlyStream(inner)))
				{
					archive.Entries.Add(new ZipEntry(file));
					// With no seeking possible, the entry is flagged to carry a data descriptor
					// after its data.
					Assert.True(archive.Entries[0].HasDataDescriptor);
				}
				var reread = new ZipArchive(new MemoryStream(inner.ToArray()));
				reread.Entries.ExtractTo(reread.Entries[0], Path.Combine(dir.Path, "x"));
				Assert.Equal(File.ReadAllText(file), File.ReadAllText(Path.Combine(dir.Path, "x", "a.txt")));

				// read from its local header alone, the entry finds the descriptor after its data
				var local = new ZipEntry(new MemoryStream(inner.ToArray()));
				// 300 is the length of "abc" repeated 100 times.
				Assert.Equal(new[] { reread.Entries[0].CRC32, (uint)reread.Entries[0].CompressedSize, 300u }, new[] { local.CRC32, (uint)local.CompressedSize, (uint)local.UncompressedSize });
			}
		}

		[Fact]
		public void EventsFilterCancelAndRecover()
		{
			using (var dir = new TempDir())
			{
				dir.File(Path.Combine("f", "keep.txt"));
				dir.File(Path.Combine("f", "drop.tmp"));
				var archive = new ZipArchive(new MemoryStream());
				// A Filter handler drops a file by setting its slot in the filtered array to null.
				archive.Filter += (s, e) =>
				{
					FileSystemInfo[] files = e.GetFilteredFiles();
					for (int i = 0; i < files.Length; i++)
						if (files[i].Extension == ".tmp") files[i] = null;
				};
				archive.Entries.Add(new ZipEntry(Path.Combine(dir.Path, "f")), true);
				Assert.Equal(new[] { "f/", "f/keep.txt" }, Names(archive));

				var progress = new List<float>();
				// The handler cancels at its first call, so nothing is added and only the 0 %
				// report arrives.
				archive.Progress += (s, e) => { progress.Add(e.Percent); e.Cancel = true; };
				Assert.Equal(0, archive.Entries.Add(new ZipEntry(dir.File("more.txt"))));
				Assert.Equal(new[] { 0f }, progress);

				// a file deleted just before it is written fails: without a handler it throws,
				// Skip goes on with the next entry, Abort stops
				string g = Path.Combine(dir.Path, "g");
				var stream = new MemoryStream();
				// Each call rebuilds g and a fresh archive that already holds had.txt. It then
				// adds g while the Progress handler deletes the file reported with Current equal
				// to 1.
				Func<ZipFailEventHandler, int> addWithVanishingFile = handler =>
				{
					dir.File(Path.Combine("g", "a.txt"));
					dir.File(Path.Combine("g", "b.txt"));
					// Reassigned so that, after a throw, stream still holds the bytes of the
					// archive built in that call.
					stream = new MemoryStream();
					var failing = new ZipArchive(stream);
					failing.Entries.Add(new ZipEntry(dir.File("had.txt")));
					failing.Progress += (s, e) => { if (e.Current == 1) File.Delete(Path.Combine(dir.Path, e.Entry.FileName)); };
					if (handler != null) failing.Fail += handler;
					return failing.Entries.Add(new ZipEntry(g), true);
				};
				Assert.ThrowsAny<IOException>(() => addWithVanishingFile(null));
				// the archive still opens, with what it had and what was added before the failure
				Assert.Equal(new[] { "g/", "had.txt" }, Names(new ZipArchive(new MemoryStream(stream.ToArray()))));
				// Skip carries on past the missing file, so g and the remaining file make 2.
				Assert.Equal(2, addWithVanishingFile((s, e) => e.RecoveryAction = ZipRecoveryAction.Skip));
				// A handler that leaves RecoveryAction unchanged stops the add, so only the folder
				// entry counts.
				Assert.Equal(1, addWithVanishingFile((s, e) => { Assert.NotNull(e.Exception); }));
			}
		}

		[Fact]
		public void ErrorPaths()
		{
			using (var dir = new TempDir())
			{
				Assert.Throws<ZipException>(() => new ZipEntry(Path.Combine(dir.Path, "missing.txt")));
				// 100 bytes with no archive structure are refused as soon as the archive is
				// opened.
				Assert.Throws<ZipException>(() => new ZipArchive(new MemoryStream(new byte[100])));
				var archive = new ZipArchive(new MemoryStream());
				Assert.Throws<ArgumentNullException>(() => archive.Entries.Add(null));
				Assert.Throws<ArgumentNullException>(() => archive.Entries.ExtractTo(new ZipEntry(dir.File("a")), null));
			}
		}

		/// <summary>
		/// Passes writes through to an inner stream while reporting that it can neither read nor
		/// seek.
		/// </summary>
		class ForwardOnlyStream : Stream
		{
			readonly Stream _inner;
			public ForwardOnlyStream(Stream inner) { _inner = inner; }
			public override bool CanRead { get { return false; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { _inner.Write(buffer, offset, count); }
		}
	}
}
