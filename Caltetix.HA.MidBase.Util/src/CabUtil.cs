/*
 * Stores a single file in a one-folder, one-file MS-CAB archive with MSZIP data, written by hand
 * with BinaryWriter and DeflateStream. CreateCabByFile writes the CFHEADER, CFFOLDER and CFFILE
 * records. It then cuts the source into 32768-byte blocks and deflates each block on its own into
 * a CFDATA record checksummed by Checksum. The shared status reads CREATING during a call, and any
 * other failure is rethrown as a CabUtilException with an FCIERR_* code.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;

namespace Caltetix.HA.MidBase.Util
{
	/// <summary>
	/// cab圧縮の状態
	/// </summary>
	public enum CabStatus
	{
		/// <summary>待機中</summary>
		IDLE,
		/// <summary>cab作成中</summary>
		CREATING
	}

	/// <summary>
	/// cab形式のファイル作成で発生した例外を表します。
	/// </summary>
	public class CabUtilException : Exception
	{
		/// <summary>
		/// エラー番号(FCIのエラー番号 FCIERR_*)
		/// </summary>
		public int ErrorCode { get; private set; }

		public CabUtilException(int errorCode, string message)
			: base(message)
		{
			ErrorCode = errorCode;
		}
	}

	/// <summary>
	/// 1つのファイルをcab形式(MS-CAB、MSZIP圧縮)で格納します。
	/// </summary>
	public static class CabUtil
	{
		//FCIのエラー番号
		private const int FCIERR_OPEN_SRC = 1;
		private const int FCIERR_CAB_FILE = 6;
		private const int FCIERR_CAB_FORMAT_LIMIT = 9;

		//CFDATA 1ブロックの非圧縮サイズ上限
		private const int CFDATA_SIZE = 32768;

		private static volatile CabStatus status = CabStatus.IDLE;

		/// <summary>
		/// cab圧縮の状態を返します。
		/// </summary>
		public static CabStatus Status()
		{
			return status;
		}

		/// <summary>
		/// 指定のファイルをファイル名で格納したcab形式のファイルを作成します。
		/// </summary>
		/// <param name="fileName">格納対象のファイル名</param>
		/// <param name="cabFileName">出力するcab形式のファイル名</param>
		/// <exception cref="CabUtilException">格納対象が開けない、またはcabが書けない</exception>
		public static void CreateCabByFile(string fileName, string cabFileName)
		{
			status = CabStatus.CREATING;
			// error tracks the stage: FCIERR_OPEN_SRC until the source is open and its size
			// checked, then FCIERR_CAB_FILE for anything thrown while the cabinet is written.
			int error = FCIERR_OPEN_SRC;
			try
			{
				using (FileStream src = File.OpenRead(fileName))
				{
					long length = src.Length;
					// cCFData is a ushort, so at most 65535 blocks of 32768 bytes fit in the one
					// folder.
					if (length > (long)ushort.MaxValue * CFDATA_SIZE)
						throw new CabUtilException(FCIERR_CAB_FORMAT_LIMIT, "file too large for a cabinet: " + fileName);

					error = FCIERR_CAB_FILE;
					string name = Path.GetFileName(fileName);
					byte[] nameBytes = Encoding.UTF8.GetBytes(name);
					DateTime t = File.GetLastWriteTime(fileName);
					using (BinaryWriter w = new BinaryWriter(File.Create(cabFileName)))
					{
						//CFHEADER (cbCabinetは最後に設定)
						w.Write(Encoding.ASCII.GetBytes("MSCF"));
						// Reserved field, cbCabinet at offset 8 (patched with the final stream
						// length once all data is written), reserved field.
						w.Write(0); w.Write(0); w.Write(0);
						w.Write(36 + 8);				//coffFiles
						w.Write(0);
						w.Write((byte)3); w.Write((byte)1);	//version 1.3
						w.Write((ushort)1);				//cFolders
						w.Write((ushort)1);				//cFiles
						w.Write((ushort)0);				//flags
						w.Write((ushort)0);				//setID
						w.Write((ushort)0);				//iCabinet
						//CFFOLDER
						w.Write(36 + 8 + 16 + nameBytes.Length + 1);	//coffCabStart
						// The block count rounds up: 100000 bytes gives (100000 + 32767) / 32768 =
						// 4 blocks, the last holding 1696 bytes.
						w.Write((ushort)((length + CFDATA_SIZE - 1) / CFDATA_SIZE));
						w.Write((ushort)1);				//MSZIP
						//CFFILE
						w.Write((uint)length);
						w.Write(0);						//uoffFolderStart
						w.Write((ushort)0);				//iFolder
						w.Write((ushort)(((t.Year - 1980) << 9) | (t.Month << 5) | t.Day));
						w.Write((ushort)((t.Hour << 11) | (t.Minute << 5) | (t.Second / 2)));
						w.Write((ushort)(nameBytes.Length != name.Length ? 0xA0 : 0x20));	//_A_ARCH(|_A_NAME_IS_UTF)
						w.Write(nameBytes);
						w.Write((byte)0);
						//CFDATA ("CK" + ブロックごとに独立したdeflate)
						byte[] buf = new byte[CFDATA_SIZE];
						for (long done = 0; done < length; )
						{
							int n = (int)Math.Min(CFDATA_SIZE, length - done);
							for (int read = 0, r; read < n; read += r)
							{
								if ((r = src.Read(buf, read, n - read)) == 0)
									throw new EndOfStreamException();
							}
							done += n;

							MemoryStream ms = new MemoryStream();
							ms.WriteByte((byte)'C');
							ms.WriteByte((byte)'K');
							// leaveOpen keeps ms usable after the DeflateStream is disposed, and
							// disposing it flushes the last deflate bytes before ToArray.
							using (DeflateStream z = new DeflateStream(ms, CompressionMode.Compress, true))
								z.Write(buf, 0, n);
							byte[] data = ms.ToArray();
							// cbData goes in the low 16 bits and the uncompressed size in the high
							// 16 bits, so one little-endian uint writes both fields and the
							// checksum can be XORed with them.
							uint sizes = (uint)data.Length | ((uint)n << 16);
							w.Write(Checksum(data) ^ sizes);
							w.Write(sizes);
							w.Write(data);
						}
						uint total = (uint)w.BaseStream.Position;
						w.Seek(8, SeekOrigin.Begin);
						w.Write(total);
					}
				}
			}
			catch (Exception ex) when (!(ex is CabUtilException || ex is ThreadAbortException))
			{
				throw new CabUtilException(error, ex.Message);
			}
			finally
			{
				status = CabStatus.IDLE;
			}
		}

		/// <summary>
		/// CFDATAのチェックサム(4バイトごとのXOR、端数は先頭を上位とする)
		/// </summary>
		private static uint Checksum(byte[] data)
		{
			// For 6 bytes, bytes 0 to 3 form one little-endian word and the last two give rest =
			// (b4 << 8) | b5.
			uint csum = 0, rest = 0;
			int i = 0;
			for (; i + 4 <= data.Length; i += 4)
				csum ^= (uint)(data[i] | data[i + 1] << 8 | data[i + 2] << 16 | data[i + 3] << 24);
			for (; i < data.Length; i++)
				rest = (rest << 8) | data[i];
			return csum ^ rest;
		}
	}
}
