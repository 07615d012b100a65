/*
 * Builds an XML fragment in memory through an XmlWriter over a StringWriter, and on Close merges
 * it into a file on disk. A new file gets a UTF-8 declaration followed by the root element. For an
 * existing file, the closing root tag is overwritten by the new children plus a fresh closing tag,
 * so all records stay under one root. Before writing, the file can be rotated by size to a
 * time-stamped name, with old rotations pruned to a count and optionally compressed to .cab. The
 * expected order is: constructor in Write mode, SetStartElement with the root name, content calls,
 * SetEndElement, then one Close with that root name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Globalization;
using Caltetix.HA.MidBase.Util;

namespace Caltetix.HA.SystemResourceMonitor.CommonFunction
{
    /// <summary>
    /// XMLをアトリビュート付きで読み書きできます。
    /// </summary>
    public class XMLCommon
    {
        /// <summary>
        /// ファイル名
        /// </summary>
        private string xmlFileName;
        /// <summary>
        /// ファイルサイズ(Byte)
        /// </summary>
        private int fileSize;
        /// <summary>
        /// 保存ファイル数
        /// </summary>
        private int fileNum;

        /// <summary>
        /// XmlWriter
        /// </summary>
        private XmlWriter writer;
        /// <summary>
        /// StringWriter
        /// </summary>
        private StringWriter stringWriter;
        /// <summary>
        /// FileStream
        /// </summary>
        private FileStream fileStream;

        /// <summary>
        /// 圧縮を行うか
        /// </summary>
        private bool isCompression;
		/// <summary>
		/// ローリングを行うか
		/// </summary>
		private bool isRollingFile;

        /// <summary>
        /// インデントを行うか
        /// </summary>
        private bool isIndented;

        /// <summary>
        /// ファイル作成コンストラクタ
        /// </summary>
        /// <param name="name">ファイル名</param>
        /// <param name="mode">Xmlモード</param>
        /// <param name="size">ファイルサイズ(MByte)</param>
        /// <param name="num">保存ファイル数</param>
        /// <param name="isCompression">圧縮を行うか</param>
        /// <param name="isIndented">インデントを行うか</param>
        public XMLCommon(string name, XMLMode mode, int size, int num, bool isCompression, bool isIndented)
        {
            this.xmlFileName = name;
            // Converts megabytes to bytes, e.g. 5 gives 5,242,880. The int product stays in range
            // only for sizes below 2048.
            this.fileSize = size * 1024 * 1024;
            this.fileNum = num;
            this.isCompression = isCompression;
			// This constructor rotates by size; the shorter constructor below turns rotation and
			// compression off.
			this.isRollingFile = true;
            stringWriter = new StringWriter();
            XmlWriterSettings settings = new XmlWriterSettings();

            //書き込みモードの場合
            if (mode == XMLMode.Write)
            {
                // Sets both the writer setting and the field that Close reads. In Read mode no
                // writer is created, so the Set methods and Close hit a null writer.
                settings.Indent = this.isIndented = isIndented;
                writer = XmlWriter.Create(stringWriter, settings);
                // The declaration written here is cut away in Close, which writes its own instead.
                writer.WriteStartDocument(true);
            }
        }

		/// <summary>
		/// ファイル作成コンストラクタ
		/// </summary>
		/// <param name="name">ファイル名</param>
		/// <param name="mode">Xmlモード</param>
		/// <param name="isIndented">インデントを行うか</param>
		public XMLCommon(string name, XMLMode mode, bool isIndented)
		{
			this.xmlFileName = name;
			this.fileSize = 0;
			this.fileNum = 0;
			this.isCompression = false;
			this.isRollingFile = false;
			stringWriter = new StringWriter();
			XmlWriterSettings settings = new XmlWriterSettings();

			//書き込みモードの場合
			if (mode == XMLMode.Write)
			{
				settings.Indent = this.isIndented = isIndented;
				writer = XmlWriter.Create(stringWriter, settings);
				writer.WriteStartDocument(true);
			}
		}
        
        /// <summary>
        /// エレメントの書き込みです。次行以降のWriteEndElement前までがエレメント内となります。
        /// </summary>
        /// <param name="elementName">エレメント名</param>
        public void SetStartElement(string elementName)
        {
            // The first element started must be the root that is later named in Close, because
            // Close finds the root by searching for that name.
            writer.WriteStartElement(elementName);
        }

        /// <summary>
        /// エレメントの書き込みを終了します。
        /// </summary>
        public void SetEndElement()
        {
            writer.WriteEndElement();
        }

        /// <summary>
        /// エレメントの書き込みと、その内容を書き込みます。
        /// </summary>
        /// <param name="elementName">エレメント名</param>
        /// <param name="val">値</param>
        public void SetElementString(string elementName, string val)
        {
            writer.WriteElementString(elementName, val);
        }


        /// <summary>
        /// エレメントの書き込みと、その内容を文字エンコードして書き込みます。
        /// </summary>
        /// <param name="elementName">エレメント名</param>
        /// <param name="val">値</param>
        public void SetEncodedElementString(string elementName, string val)
        {
            // XmlConvert.EncodeName escapes characters that are not valid in XML names, e.g. a
            // space becomes _x0020_, so XmlConvert.DecodeName can restore the value.
            writer.WriteElementString(elementName, XmlConvert.EncodeName(val));
        }

        /// <summary>
        /// コメントを書きます
        /// </summary>
        /// <param name="val">値</param>
        public void SetComment(string val)
        {
            writer.WriteComment(val);
        }

        /// <summary>
        /// XML書き込みを終了し、ファイルに出力します
        /// </summary>
        public void Close(string rootElementName)
        {
            bool isNewFile = false;

            try
            {

                //書き込み
                writer.WriteEndDocument();

                writer.Flush();
                // Closing the writer pushes the whole document into stringWriter before any file
                // work starts.
                writer.Close();

                //ファイルがファイルサイズより大きい場合は、前のファイルに.datetimeを付けてリネームする
                //古いファイルは削除する
                if (this.isRollingFile)
                {
                    // Runs before the existence check. If the file has reached the size limit it
                    // is renamed away, and this write then starts a fresh file below.
                    RollingFile(this.xmlFileName, this.fileSize, this.fileNum);
                }
                //ファイルがない場合は新規作成
                if (!new FileInfo(this.xmlFileName).Exists)
                {
                    isNewFile = true;

                    // Everything before the '<' ahead of the first occurrence of the root name is
                    // dropped, e.g. "<?xml …?><Log>…</Log>" with root "Log" keeps "<Log>…</Log>".
                    // The name must occur in the buffer and must not occur earlier than the root
                    // tag, or Remove throws ArgumentOutOfRangeException or cuts at the wrong
                    // place.
                    string buf = stringWriter.ToString();
                    //最上位の要素のstartからドキュメント終端までの文字列を返す
                    string resultBuf = buf.Remove(0, buf.IndexOf(rootElementName) - 1);

                    // The cut also removed the newline after the generated declaration, so an
                    // indented file gets one back here.
                    if (this.isIndented)
                    {
                        File.AppendAllText(this.xmlFileName, "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine);
                    }
                    else
                    {
                        File.AppendAllText(this.xmlFileName, "<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    }
                    
                    // File.AppendAllText writes UTF-8 without a byte order mark, matching the
                    // bytes written in the append branch.
                    File.AppendAllText(this.xmlFileName, resultBuf);
                }
                //ファイルがある場合は既存ファイルに追加する
                else
                {
                    
                    // The root's start tag is dropped as well: IndexOf plus Length plus 1 is just
                    // past its '>', e.g. "<Log><Rec/></Log>" leaves "<Rec/></Log>", whose closing
                    // tag replaces the old one.
                    string buf = stringWriter.ToString();
                    //rootElementNameエレメントの終了位置+2以降からドキュメント終端までの文字列を返す
                    string resultBuf = buf.Remove(0, buf.IndexOf(rootElementName) + rootElementName.Length + 1);
                    
                    // The seek below moves back by the name length plus 3 bytes, which is the size
                    // of "</Log>" for root "Log". So the file must end exactly with its closing
                    // root tag, with no trailing newline, and the name must be ASCII so that
                    // characters match bytes. fileStream is a field so that the catch can close
                    // it.
                    fileStream = new FileStream(this.xmlFileName, FileMode.Open, FileAccess.ReadWrite);
                    
                    //追加位置にシーク
                    fileStream.Seek(fileStream.Length - (rootElementName.Length + 3), SeekOrigin.Begin);

                    //UTF-8で書き込む。ファイルのシークでエレメントの終了まで戻って追加する。一応途中行にであることを示すスペース付き
                    fileStream.Write(Encoding.GetEncoding("utf-8").GetBytes(resultBuf), 0, Encoding.GetEncoding("utf-8").GetByteCount(resultBuf));
                    // The new text always ends with the closing tag and is at least as long as the
                    // tag it overwrites, so no old bytes remain after it.
                    fileStream.Close();
                }
                
                return;
            }
            //ファイルが書き込めない場合
            catch (IOException e)
            {
                //フォルダが削除されたときが一番の原因。書きかけのファイルを削除する。
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                // Only a file created by this write is deleted; an existing file keeps its earlier
                // records.
                if (isNewFile && new FileInfo(this.xmlFileName).Exists)
                {
                    // isNewFile is set before the first append, so a failure part way through the
                    // declaration or the body still counts as a new file.
                    File.Delete(this.xmlFileName);
                }
                // The IOException still reaches the caller after cleanup; other exception types
                // skip this cleanup entirely.
                throw e;
            }
            finally
            {
                if (stringWriter != null)
                {
                    // The buffer is disposed after every Close, so each instance produces only one
                    // write.
                    stringWriter.Dispose();
                }
            }
        }

        /// <summary>
        /// ファイルをローリングします
        /// </summary>
        /// <param name="name">ファイル名</param>
        /// <param name="size">ローリング基準のファイルサイズ(byte)</param>
        /// <param name="num">残す世代数</param>
        private void RollingFile(string name, int size, int num)
        {
            try
            {
                // Any failure during rotation, pruning or compression is swallowed by the empty
                // catch at the end, so Close carries on with its write.
                FileInfo fileInfo = new FileInfo(name);

                //処理対象のファイルが無い場合処理を終了
                if (!fileInfo.Exists) return;

                //リネームせず処理を終える場合
                if (fileInfo.Length < size) return;

                //対象ファイル名.yyyyMMddHHmmssに変更
                DateTime timeBuf = System.DateTime.Now;
                // Rotation happens only when the file is at least size bytes long. The stamp is 14
                // digits of local time, so the rotated names sort in time order.
                string dateSuffix = timeBuf.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo);

                File.Move(name, name + "." + dateSuffix);

                // 残世代数を超えた場合のみ古いファイルから順に、残す世代数分残してそれ以外を削除

                List<string> oldLogFiles = new List<string>(Directory.GetFiles(fileInfo.DirectoryName, fileInfo.Name + "*"));
                // The pattern matches every file whose name starts with the log name, including
                // .cab archives, so all of them count toward num; the live file has just been
                // renamed away.
                int logFilecnt = oldLogFiles.Count;

                if (logFilecnt > num)
                {
                    // Sorting puts older stamps first, so the oldest files are deleted until num
                    // remain, e.g. num 3 with 5 files deletes the first 2.
                    oldLogFiles.Sort();
                    foreach (string file in oldLogFiles)
                    {
                        if (file == fileInfo.FullName) { continue; }
                        if (logFilecnt <= num) { break; }
                        File.Delete(file);
                        logFilecnt--;
                    }
                }
                
                if (this.isCompression)
                {
                	foreach (string file in Directory.GetFiles(fileInfo.DirectoryName, fileInfo.Name + "*"))
					{
                		string logFileNameBuf = file;
                		
                		if (logFileNameBuf == fileInfo.FullName)
                		{
                			continue;
                		}
                		
                		// Names ending in "cab", in any letter case, are skipped so that existing
                		// archives are not compressed again.
                		if (logFileNameBuf.Substring(logFileNameBuf.Length - 3, 3).ToLower() == "cab")
                		{
                			continue;
                		}
                		
						try
                		{
							CreateCabFile cabFile = new CreateCabFile();
	                		// The original is deleted only after CreateCab returns. On failure the
	                		// file name and message are logged with the CreateCabFailed text, and
	                		// the original is kept.
	                		cabFile.CreateCab(file, file + ".cab");
	                		File.Delete(file);
                		}
                		catch(Exception ex)
                		{
                			LogUtilCLP.Error(string.Format(Resource.CreateCabFailed, logFileNameBuf, ex.Message));
                		}
                	}
                }
            }
            catch
            {
            }
        }
    }
}
