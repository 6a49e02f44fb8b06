/*
 * Reads and writes the fixed-layout records of a ZIP archive: local file headers, central
 * directory headers, data descriptors and the end-of-central-directory record. Each record's
 * fields are moved as little-endian integers through BinaryReader and BinaryWriter, in on-disk
 * order. Where a record has a signature, Read throws ZipException if the leading four bytes don't
 * match. The Read(Stream) overloads always check the signature, while Read(..., bool) lets a
 * caller that already consumed it skip the check. Names and comments are ASCII, and
 * AltDirectorySeparatorChar is swapped with DirectorySeparatorChar on read and back on write,
 * which rewrites FileName in place.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;

namespace MivoTix.Compression
{
    #region LocalFileHeader
    internal class LocalFileHeader
	{
        /// <summary>
        /// Every signature check compares against this value, and Write always emits it instead of
        /// the Signature field.
        /// </summary>
        internal static uint LOCALHEADERMAGIC = 0x04034b50; 
        internal uint   Signature;   
		internal ushort VersionNeeded;
		internal ushort Flags;
		internal ushort CompressionMethod; 
		internal ushort LastModFileTime;
		internal ushort LastModFileDate;
		internal uint   CRC32;
		internal uint   CompressedSize;     
		internal uint   UncompressedSize;   
		internal string FileName;
		internal byte[] ExtraField; 

		/// <summary>
		/// Counts 30 fixed bytes, signature included, plus the name and extra-field lengths. For
		/// example, a 7-character name with no extra field gives 37. Each length is cast to ushort
		/// first, so a length over 65535 wraps before the addition.
		/// </summary>
		internal int LocalHeaderSize
		{
			get	{
					return (ushort)(null == FileName ? 0 : FileName.Length) + // file name length
						   (ushort)(null == ExtraField  ? 0 : ExtraField.Length ) + // extra field length
						   30; // var-fix fields 30 bytes long
			}
		}

		#region Constructors
		internal LocalFileHeader() 
        {
        }
		#endregion

		/// <summary>
		/// Peeks at the next four bytes without moving the stream: it seeks back to the starting
		/// position after reading. With fewer than four bytes left, for example 2 when the position
		/// is 8 of 10, it returns false without reading. The stream must support Length and Seek.
		/// </summary>
		internal static bool HasValidSignature(Stream stream)
		{
			bool fHasValidSignature = false;
			long lInitialPosition = stream.Position;
			if ((stream.Length-lInitialPosition) >= 4)
			{
				uint localsignature = new BinaryReader(stream).ReadUInt32();
				stream.Seek(lInitialPosition, SeekOrigin.Begin);
				fHasValidSignature = (localsignature == LOCALHEADERMAGIC);
			}
			return fHasValidSignature;
		}

        /// <summary>
        /// When signature is false, the reader must already be past the magic, and the Signature
        /// field is left as it was. ReadBytes returns fewer bytes than asked if the stream ends
        /// early, so a truncated name or extra field is not detected here.
        /// </summary>
        internal void Read(BinaryReader stream, bool signature )
		{
            if (signature) 
            {
                this.Signature = stream.ReadUInt32();
                if ( Signature != LOCALHEADERMAGIC )
                    throw new ZipException(RS.GetResourceString("Zip BadArchive"));
            }
            
			VersionNeeded = stream.ReadUInt16();
			Flags = stream.ReadUInt16();
			CompressionMethod = stream.ReadUInt16();
			LastModFileTime = stream.ReadUInt16(); 
			LastModFileDate = stream.ReadUInt16();
			CRC32 = stream.ReadUInt32();
			CompressedSize = stream.ReadUInt32();     
			UncompressedSize = stream.ReadUInt32();   
			ushort cbFilename  = stream.ReadUInt16();
			ushort cbExtraField = stream.ReadUInt16();
			
            byte[] bFilename = stream.ReadBytes( cbFilename );          
            Encoding enc = Encoding.ASCII;
            // Encoding.ASCII replaces each byte above 0x7F with '?', so non-ASCII names are not
            // preserved.
            FileName = enc.GetString( bFilename );
            FileName = FileName.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

			ExtraField = stream.ReadBytes( cbExtraField );
		}

		internal void Read( Stream stream, bool signature )
		{
			this.Read( new BinaryReader(stream), signature );
		}

        /// <summary>
        /// Behaves like Read(stream, true): the signature is always read and verified before any
        /// other field.
        /// </summary>
        internal void Read( Stream stream )
        {
            BinaryReader r = new BinaryReader( stream );

            //Read and verify local header signature
            this.Signature = r.ReadUInt32();
            if ( Signature != LOCALHEADERMAGIC )
                throw new ZipException(RS.GetResourceString("Zip BadArchive"));
            
            VersionNeeded = r.ReadUInt16();
            Flags = r.ReadUInt16();
            CompressionMethod = r.ReadUInt16();
            LastModFileTime = r.ReadUInt16(); 
            LastModFileDate = r.ReadUInt16();
            CRC32 = r.ReadUInt32();
            CompressedSize = r.ReadUInt32();     
            UncompressedSize = r.ReadUInt32();   
            ushort cbFilename  = r.ReadUInt16();
            ushort cbExtraField = r.ReadUInt16();
			
            byte[] bFilename = r.ReadBytes( cbFilename );           
            Encoding enc = Encoding.ASCII;
            FileName = enc.GetString( bFilename );
            // pkzip contains '/', we need to convert them to '\' (on NT/Win32)

            FileName = FileName.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            
            ExtraField = r.ReadBytes( cbExtraField );
        }
	
        /// <summary>
        /// The name and extra-field lengths are taken from the current field values, so the counts
        /// written always match the bytes that follow them.
        /// </summary>
        internal void Write( Stream stream )
        {
            BinaryWriter w = new BinaryWriter(stream);

            // As length_filename and length_extra_field are in this class we need
            // to compute their real length (name could be null)
            ushort cbFilename = (ushort)(FileName == null ? 0 : FileName.Length);
            ushort cbExtraField = (ushort)(ExtraField == null  ? 0 : ExtraField.Length );

            //write header signature
			w.Write( LOCALHEADERMAGIC );
			w.Write( VersionNeeded );
            w.Write ( Flags);
            w.Write ( CompressionMethod );
            w.Write ( LastModFileTime);
            w.Write ( LastModFileDate);
			w.Write ( CRC32);
            w.Write ( CompressedSize );
            w.Write ( UncompressedSize );
            w.Write ( cbFilename );
            w.Write ( cbExtraField );

			if ( cbFilename > 0 )
			{			
                // pkzip spec contains '/', we need to convert them from '\' (on NT/Win32)
                FileName = FileName.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                Encoding enc = Encoding.ASCII;
				// ASCII encoding yields one byte per character, with '?' for anything non-ASCII,
				// so the byte count equals cbFilename.
				w.Write( enc.GetBytes (FileName) );
			}

			if ( cbExtraField > 0 )
				w.Write ( ExtraField );
        }
    }
    #endregion LocalFileHeader


    #region CentralFileHeader
    /// <summary>
    /// One central directory record, either parsed from an archive or built from a ZipEntry before
    /// writing the directory.
    /// </summary>
    internal class CentralFileHeader 
    {
        internal static uint CENTRALHEADERMAGIC = 0x02014b50; 
        internal uint Signature;
		internal ushort VersionMadeby;
		internal ushort VersionNeeded;
		internal ushort Flags;
		internal ushort CompressionMethod; 
		internal ushort LastModFileTime;
		internal ushort LastModFileDate;
		internal uint   CRC32;
		internal uint   CompressedSize;     
		internal uint   UncompressedSize;
		internal ushort DiskNumberStart;    
		internal ushort InternalFileAttributes;
		internal uint  ExternalFileAttributes;
		internal uint OffsetLocalHeader; 
		internal string FileName;
		internal byte[] ExtraField; 
		internal string FileComment;
		/// <summary>
		/// Filled only by the ZipEntry constructor. Read and Write never touch it.
		/// </summary>
		internal string FullPath;    
        private ZipEntry _entry;

        /// <summary>
        /// For example, a 10-character name, a 4-byte extra field and no comment give 10 + 4 + 0 +
        /// 46 = 60.
        /// </summary>
        internal int CentralHeaderSize 
        {
            // The fixed part, signature included, is 46 bytes. Lengths are string character
            // counts, which match the ASCII byte counts written by Write.
            get	{
					return (ushort)(null == FileName ? 0 : FileName.Length) + // file name length
						   (ushort)(null == ExtraField  ? 0 : ExtraField.Length ) + // extra field length
						   (ushort)(null == FileComment  ? 0 : FileComment.Length ) + 
						   46; // var-fix fields 46 bytes long
            }
        }

        internal ZipEntry Entry
        {
            get { return _entry;}
            set { _entry = value;}
        }

		/// <summary>
		/// Copies the entry's metadata and stamps both version fields with 0x0014. DiskNumberStart
		/// and InternalFileAttributes stay 0. The entry's last-modified time is split by
		/// DosDateTime into the date and time words.
		/// </summary>
		public CentralFileHeader(ZipEntry entry)        
        {            
            _entry = entry;
            FullPath = entry.FullPath;
            FileName = entry.FileName;
            FileComment = entry.Comment;
            VersionNeeded = 0x0014;
            VersionMadeby = 0x0014;
            DosDateTime dateTime = new DosDateTime( entry.LastModifiedDateTime );
            LastModFileDate  = dateTime.Date;
            LastModFileTime = dateTime.Time;              
            ExternalFileAttributes = (uint) entry.Attributes;
            OffsetLocalHeader = (uint) entry.ArchiveFileOffset;
            CompressionMethod = Convert.ToUInt16(entry.CompressionMethod);
            Flags = (ushort) entry.Flags;
            CompressedSize = (uint) entry.CompressedSize;
            UncompressedSize = (uint) entry.UncompressedSize;
            CRC32 = entry.CRC32;
        }

        public CentralFileHeader()
        {
        }

        /// <summary>
        /// Orders headers by local header offset. The subtraction is done in uint and cast to int.
        /// For example, 100 - 300 wraps to 4294967096, which becomes -200, so the sign is right
        /// only while the offsets differ by less than 2^31.
        /// </summary>
        public int CompareTo( object obj )
        {
            if ( typeof(CentralFileHeader).IsInstanceOfType(obj) == false )
                throw new ArgumentException("obj is not an object of type CentralFileHeader.");

            return (int)(OffsetLocalHeader - ((CentralFileHeader)obj).OffsetLocalHeader);
        }

		/// <summary>
		/// The three variable lengths come before the disk, attribute and offset fields, but their
		/// data follows OffsetLocalHeader in the order name, extra field, comment. Reordering these
		/// reads would misalign every later field.
		/// </summary>
		public void Read(BinaryReader reader, bool signature )
		{
			byte[] name;
            if (signature) 
			{
				Signature = reader.ReadUInt32(); 
				if (Signature != CENTRALHEADERMAGIC)
					throw new ZipException(RS.GetResourceString("Zip BadArchive"));
			}
			VersionMadeby = reader.ReadUInt16();
			VersionNeeded = reader.ReadUInt16();
			Flags = reader.ReadUInt16();
			CompressionMethod = reader.ReadUInt16(); 
			LastModFileTime = reader.ReadUInt16();
			LastModFileDate = reader.ReadUInt16();
			CRC32 = reader.ReadUInt32();
			CompressedSize = reader.ReadUInt32();     
			UncompressedSize = reader.ReadUInt32();
			ushort cbFilename = reader.ReadUInt16();    
			ushort cbExtraField = reader.ReadUInt16();
			ushort cbFileComment = reader.ReadUInt16();
			DiskNumberStart = reader.ReadUInt16();    
			InternalFileAttributes = reader.ReadUInt16();
			ExternalFileAttributes = reader.ReadUInt32();
			OffsetLocalHeader = reader.ReadUInt32(); 
			name = reader.ReadBytes(cbFilename);
            Encoding enc = Encoding.ASCII;
            FileName = enc.GetString( name );
            FileName = FileName.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);
			ExtraField = reader.ReadBytes(cbExtraField); 
			name = reader.ReadBytes(cbFileComment);
            // The comment gets the same ASCII decoding as the name but no separator conversion.
            FileComment = enc.GetString(name);
		}

		public void Read( Stream stream, bool signature )
		{
			this.Read( new BinaryReader( stream ), signature );
		}
		/// <summary>
		/// Same field order as Read(reader, signature), but the signature is always checked.
		/// </summary>
		public void Read( Stream stream )
        {
            BinaryReader r = new BinaryReader( stream );

            //Read and verify central file header signature
            Signature = r.ReadUInt32();
            
            if ( Signature != CENTRALHEADERMAGIC )
                throw new ZipException(RS.GetResourceString("Zip BadArchive"));
            
            VersionMadeby = r.ReadUInt16();
            VersionNeeded = r.ReadUInt16();
            Flags = r.ReadUInt16();
            CompressionMethod = r.ReadUInt16(); 
            LastModFileTime = r.ReadUInt16();
            LastModFileDate = r.ReadUInt16();
            CRC32 = r.ReadUInt32();
            CompressedSize = r.ReadUInt32();     
            UncompressedSize = r.ReadUInt32();
            ushort cbFilename = r.ReadUInt16();    
            ushort cbExtraField = r.ReadUInt16();
            ushort cbFileComment = r.ReadUInt16();
            DiskNumberStart = r.ReadUInt16();    
            InternalFileAttributes = r.ReadUInt16();
            ExternalFileAttributes = r.ReadUInt32();
            OffsetLocalHeader = r.ReadUInt32(); 

            byte[] name = r.ReadBytes( cbFilename );
            Encoding enc = Encoding.ASCII;
            FileName = enc.GetString( name );
            // pkzip contains '/', we need to convert them to '\' (on NT/Win32)
            FileName = FileName.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);

            ExtraField = r.ReadBytes( cbExtraField ); 
            name = r.ReadBytes( cbFileComment );
            FileComment = enc.GetString( name );
        }

        /// <summary>
        /// Writes the 46 fixed bytes and then the name, extra field and comment, with lengths
        /// computed from the current values. An empty or null part writes nothing.
        /// </summary>
        public void Write( Stream stream )
        {
            BinaryWriter w = new BinaryWriter( stream );

            // As length_filename, length_extra_field and length_comment are in this class we
            // need to compute their real length (name, comment could be null)

            ushort cbFilename = (ushort)(FileName == null ? 0 : FileName.Length);
            ushort cbExtraField = (ushort)(ExtraField == null ? 0 : ExtraField.Length );
            ushort cbFileComment = (ushort)(FileComment == null ? 0 : FileComment.Length );
           
            w.Write ( CENTRALHEADERMAGIC );
			w.Write ( VersionMadeby );
            w.Write ( VersionNeeded );
            w.Write ( Flags );
            w.Write ( CompressionMethod );
            w.Write ( LastModFileTime);
            w.Write ( LastModFileDate);
			w.Write ( CRC32 );
            w.Write ( CompressedSize );
            w.Write ( UncompressedSize );
            w.Write ( cbFilename );
            w.Write ( cbExtraField );
            w.Write ( cbFileComment);
            w.Write ( DiskNumberStart );
            w.Write ( InternalFileAttributes  );
            w.Write ( ExternalFileAttributes  );
            w.Write ( OffsetLocalHeader );
            
			if ( cbFilename > 0 )
			{
                // pkzip spec contain '/', we need to convert them from '\' (on NT/Win32)
                FileName = FileName.Replace(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
                Encoding enc = Encoding.ASCII;
				w.Write ( enc.GetBytes( FileName ) );
			}

			if ( cbExtraField > 0 )
				w.Write ( ExtraField );

			if ( cbFileComment > 0 )
			{
				Encoding enc = Encoding.ASCII;
				w.Write (enc.GetBytes( this.FileComment) );
			}
        }
    }
    #endregion CentralFileHeader


	#region DataDescriptor
	/// <summary>
	/// Carries the three fields that can follow an entry's data. Read and Write handle exactly
	/// these 12 bytes and no signature, so the caller positions the stream past any signature.
	/// </summary>
	internal class DataDescriptor
	{
		internal uint   CRC32;
		internal uint   CompressedSize;     
		internal uint   UncompressedSize;

		internal static int DataDescriptorSize
		{
			get	{ return 12; }
		}
		internal void Read( Stream stream )
        {
            BinaryReader r = new BinaryReader( stream);

            CRC32 = r.ReadUInt32();
            CompressedSize = r.ReadUInt32();     
            UncompressedSize = r.ReadUInt32();       
        }

        internal void Write( Stream stream )
        {
            BinaryWriter w = new BinaryWriter( stream);

            w.Write (CRC32);
            w.Write (CompressedSize);
            w.Write (UncompressedSize);
        }
	}
	#endregion DataDescriptor

    #region EndOfCentralDirectory
    /// <summary>
    /// The record at the end of an archive that gives the central directory's entry counts, size
    /// and start offset.
    /// </summary>
    internal class EndOfCentralDirectory 
    {
        internal static uint ENDHEADERMAGIC = 0x06054b50;
        internal uint Signature;
        internal ushort DiskNumber;
        internal ushort DiskNumberStartCD;
        internal ushort ThisDiskEntriesCD;
        internal ushort TotalEntriesCD;
        internal uint   SizeCD;     
        internal uint   OffsetCD;   
        internal string ArchiveComment;

        /// <summary>
        /// The fixed record, signature and comment length included, is 22 bytes.
        /// </summary>
        internal int Length 
        { 
            // For example, a 5-character archive comment gives 27.
            get { return (ushort)(null == ArchiveComment ? 0 : ArchiveComment.Length) + 22;} 
        }
        internal EndOfCentralDirectory()
        {
        }

		/// <summary>
		/// After the optional signature, the record holds four ushorts, two uints and the comment
		/// length, followed by the comment bytes.
		/// </summary>
		internal void Read( BinaryReader reader, bool signature )
		{
            if (signature) 
			{
				Signature = reader.ReadUInt32();
				if (Signature != ENDHEADERMAGIC)
					throw new ZipException(RS.GetResourceString("Zip BadArchive"));
			}
			DiskNumber = reader.ReadUInt16();
			DiskNumberStartCD = reader.ReadUInt16();
			ThisDiskEntriesCD = reader.ReadUInt16();
			TotalEntriesCD = reader.ReadUInt16();
			SizeCD = reader.ReadUInt32();
			OffsetCD = reader.ReadUInt32();
			ushort cbComment = reader.ReadUInt16();
			byte[] name = reader.ReadBytes(cbComment);
            Encoding enc = Encoding.ASCII;
            ArchiveComment = enc.GetString( name );
		}

		internal void Read( Stream stream, bool signature )
		{
			this.Read( new BinaryReader( stream ), signature );
		}
		/// <summary>
		/// Always verifies the signature, then reads the same fields as the boolean overload.
		/// </summary>
		internal void Read( Stream stream )
        {
            BinaryReader r = new BinaryReader( stream );

            //Read and verify the end of central directory signature
            Signature = r.ReadUInt32();
            
            if ( Signature != ENDHEADERMAGIC )
                throw new ZipException(RS.GetResourceString("Zip BadArchive"));

            DiskNumber = r.ReadUInt16();
            DiskNumberStartCD = r.ReadUInt16();
            ThisDiskEntriesCD = r.ReadUInt16();
            TotalEntriesCD = r.ReadUInt16();
            SizeCD = r.ReadUInt32();     
            OffsetCD = r.ReadUInt32();

            ushort cbComment = r.ReadUInt16();

            byte[] name = r.ReadBytes( cbComment );
            Encoding enc = Encoding.ASCII;
            ArchiveComment = enc.GetString( name );
        }

        /// <summary>
        /// cbComment is taken from ArchiveComment, so the length field and the written bytes agree.
        /// A null or empty comment writes only the 22 fixed bytes.
        /// </summary>
        internal void Write( Stream stream )
        {
            BinaryWriter w = new BinaryWriter(stream);

            // As length_comment is part of this class we want its
            // the real length. Comment could be null
            ushort cbComment = (ushort)(ArchiveComment == null? 0 : ArchiveComment.Length );

			w.Write( ENDHEADERMAGIC );
            w.Write( DiskNumber);
            w.Write( DiskNumberStartCD);
            w.Write( ThisDiskEntriesCD);
            w.Write( TotalEntriesCD);
			w.Write( SizeCD);
			w.Write( OffsetCD);
            w.Write( cbComment);

			if ( cbComment > 0 )
			{
				Encoding enc = Encoding.ASCII;
                w.Write ( enc.GetBytes(ArchiveComment) );
			}
        }
    }
    #endregion EndOfCentralDirectory

    #region CentralFileHeaderCollection
    /// <summary>
    /// Typed wrapper over CollectionBase. Headers keep insertion order, and duplicates are allowed.
    /// </summary>
    internal class CentralFileHeaderCollection : System.Collections.CollectionBase
    {
		public CentralFileHeaderCollection( int capacity ) { InnerList.Capacity = capacity; }
		public CentralFileHeaderCollection() {}

        public CentralFileHeader this[int index]
        {
            get { return (CentralFileHeader) List[index]; }
            // Going through List runs CollectionBase's validation hooks on set.
            set { List[index] = value; }
        }

        public int Add( CentralFileHeader header )
        {
            return List.Add ( header );
        }

        public void Remove( CentralFileHeader header )
        {
            List.Remove (header);
        }

		/// <summary>
		/// InnerList bypasses CollectionBase's OnRemove hooks. It throws if index and count fall
		/// outside the list.
		/// </summary>
		public void RemoveRange( int index, int count )
		{
			InnerList.RemoveRange(index, count);
		}

        /// <summary>
        /// Matches by reference, not by field values, and returns the first match or -1. A null
        /// header throws, and the exception names the parameter "value".
        /// </summary>
        public int IndexOf ( CentralFileHeader header )
        {
			if (null == header) {
				throw new ArgumentNullException("value");
			}
			else {
				int i = -1;
                for(int j = 0; j < List.Count; j++)
				{
					if ( header == List[j] )
					{
						i = j;
						break;
					}
				}
				return i;
			}
        }

		/// <summary>
		/// Ordinal, case-sensitive comparison against each stored FileName, returning the first
		/// match or -1. A null file matches only a header whose FileName is null. Stored names use
		/// DirectorySeparatorChar after Read but AltDirectorySeparatorChar after Write, so the
		/// caller's form must match.
		/// </summary>
		public int IndexOf ( string file )
        {
			int i = -1;
			for(int j = 0; j < List.Count; j++)
			{
				if ( string.Equals(((CentralFileHeader) List[j]).FileName, file) )
				{
					i = j;
					break;
				}
			}
			return i;
        }
    }
    #endregion CentralFileHeaderCollection
}
