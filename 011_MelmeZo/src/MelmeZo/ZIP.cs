/*
 * Opens a ZIP archive from a path with SharpZipLib, keeps it open, and copies the list of its
 * entries into an array of Entry wrappers when the object is built, so the entries can be
 * enumerated and extracted. A name-based Save looks up the first entry whose name matches exactly.
 * The file-based Save then prepares the target path, and the stream-based Save opens the entry's
 * decompressed data and hands it to ReadWriteStream to copy. Every extraction reads through the
 * one shared ZipFile, which Dispose closes and sets to null, so every Save call has to come before
 * Dispose.
 */
using MelmeZo;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace MelmeZo
{
    public class ZIP : IDisposable
    {
        /// <summary>
        /// Read-only view of one archive entry; Save uses its zip field to open that entry's data.
        /// </summary>
        public class Entry
        {
            internal ZipEntry zip;

            public string Name
            {
                get { return zip.Name; }
            }

            public long Size
            {
                get { return zip.Size; }
            }

            public long CompressedSize
            {
                get { return zip.CompressedSize; }
            }

            public System.DateTime DateTime
            {
                get { return zip.DateTime; }
            }

            internal Entry(ZipEntry e)
            {
                zip = e;
            }

        }

        /// <summary>
        /// Walks the ZIP object's entry array in order; the index starts at -1, so Current is null
        /// until the first successful MoveNext or after Reset.
        /// </summary>
        public class EntryEnumerator : IEnumerator<Entry>
        {
            private Entry[] mEntries;
            private int mIndex = -1;

            /// <summary>
            /// Keeps a reference to the array itself rather than copying its elements.
            /// </summary>
            internal EntryEnumerator(ref Entry[] Entries)
            {
                mEntries = Entries;
            }

            public Entry Current
            {
                get
                {
                    if (mIndex >= mEntries.Length | mIndex < 0)
                    {
                        return null;
                    }
                    else
                        return mEntries[mIndex];
                }
            }

            public object Current1
            {
                get { return Current; }
            }

            object IEnumerator.Current
            {
                get { return Current1; }
            }

            public bool MoveNext()
            {
                // With 3 entries the index goes -1, 0, 1, 2; at 2 the test 2 < 2 fails, so it
                // returns false and stays on the last entry. With no entries, -1 < -1 fails at
                // once.
                if (!(mIndex < mEntries.Length - 1))
                {
                    return false;
                }
                else
                {
                    mIndex += 1;
                    return true;
                }
            }

            bool IEnumerator.MoveNext()
            {
                return MoveNext();
            }

            public void Reset()
            {
                mIndex = -1;
            }

            void IEnumerator.Reset()
            {
                Reset();
            }

            #region " IDisposable Support "
            // This code added by Visual Basic to correctly implement the disposable pattern.

            private bool disposedValue = false;

            // IDisposable
            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                    }
                }
                disposedValue = true;
            }

            // This code added by Visual Basic to correctly implement the disposable pattern.
            public void Dispose()
            {
                // Do not change this code.  Put cleanup code in Dispose(ByVal disposing As Boolean) above.
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion

        }

        private string mtFilename;
        private Entry[] mEntries;
        private ZipFile mZIPFile = null;

        /// <summary>
        /// Exceptions from opening the archive reach the caller; entries keep the archive's order.
        /// </summary>
        public ZIP(string Filename)
        {
            mtFilename = Filename;
            mZIPFile = new ZipFile(Filename);
            List<Entry> l = new List<Entry>();
            foreach (ZipEntry z in mZIPFile)
            {
                l.Add(new Entry(z));
            }
            mEntries = l.ToArray();
        }

        /// <summary>
        /// Each call starts a fresh enumerator, and foreach over a ZIP yields Entry objects typed
        /// as object.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new EntryEnumerator(ref mEntries);
        }

        private void CreateDirectory(string Filename)
        {
            // For "out\a\b.txt" this gives "out/a", split into "out" and "a", then creates "out/"
            // and "out/a/" one level at a time if missing.
            string s = Path.GetDirectoryName(Filename).Replace("\\", "/");

            string[] fdirs = s.Split(char.Parse("/"));

            string tdir = "";
            foreach (string folder in fdirs)
            {
                tdir += folder + "/";
                if (!System.IO.Directory.Exists(tdir))
                {
                    System.IO.Directory.CreateDirectory(tdir);
                }
            }
        }

        public bool Save(string ZipFileName, string FileName)
        {
            // Backslashes become forward slashes so a Windows-style path can match entry names;
            // the comparison is exact and case-sensitive, and false means no entry matched.
            ZipFileName = ZipFileName.Replace("\\", "/");

            foreach (Entry e in mEntries)
            {
                if (e.zip.Name == ZipFileName)
                {
                    return Save(e, FileName);
                }

            }
            return false;
        }

        public bool Save(string ZipFileName, Stream outIdent)
        {
            ZipFileName = ZipFileName.Replace("\\", "/");

            foreach (Entry e in mEntries)
            {
                if (e.zip.Name == ZipFileName)
                {
                    return Save(e, outIdent);
                }
            }
            return false;
        }

        public bool Save(Entry e, string FileName)
        {
            // The old file is removed first because FileMode.CreateNew fails on an existing file.
            if (System.IO.File.Exists(FileName))
            {
                System.IO.File.Delete(FileName);
            }

            CreateDirectory(FileName);

            using (FileStream outIdent = new FileStream(FileName, System.IO.FileMode.CreateNew, FileAccess.Write))
            {
                return Save(e, outIdent);
            }
        }

        public bool Save(Entry e, Stream outIdent)
        {
            // GetInputStream gives the entry's decompressed bytes, not the raw compressed data.
            using (Stream readIdent = mZIPFile.GetInputStream(e.zip))
            {
                return ReadWriteStream(readIdent, outIdent);
            }
        }

        /// <summary>
        /// Copies in chunks of up to 256 bytes until Read returns 0; a 600-byte entry usually reads
        /// 256, 256, 88, then 0. It closes both streams itself, so a stream passed to Save(Entry,
        /// Stream) is closed afterwards. Any exception gives false, possibly after part of the data
        /// was written.
        /// </summary>
        private bool ReadWriteStream(Stream readStream, Stream writeStream)
        {
            try
            {
                int Length = 256;
                Byte[] buffer = new byte[Length + 1];

                int size = readStream.Read(buffer, 0, Length);
                while (size > 0)
                {
                    writeStream.Write(buffer, 0, size);
                    size = readStream.Read(buffer, 0, Length);
                }

                readStream.Close();
                writeStream.Close();

            }
            catch (Exception)
            {
                return false;
            }
            return true;

        }

        #region " IDisposable Support "
        // This code added by Visual Basic to correctly implement the disposable pattern.

        private bool disposedValue = false;

        // IDisposable
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes later Dispose calls do nothing. Because mZIPFile becomes null here,
            // any Save after disposal will fail.
            if (!disposedValue)
            {
                if (disposing)
                {
                    mZIPFile.Close();
                    mZIPFile = null;
                }
            }
            disposedValue = true;
        }

        // This code added by Visual Basic to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(ByVal disposing As Boolean) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
