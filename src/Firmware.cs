using System;
using System.IO;
using System.Diagnostics;

namespace RackUtils
{
    public class Firmware
    {
        private FileInfo	_fileInfo;
        private string		_version;	//version of rack board

        /// <summary>
        /// returns a rack firmware object if the given file is
        /// rack firmware, or else null.
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        public static Firmware ReadFile( FileInfo fileInfo )
        {
            if (!fileInfo.Exists)
                throw new FileNotFoundException();

            //	Open the file;
            StreamReader reader = new StreamReader(fileInfo.OpenRead());

            Firmware firmware = null;
            string desc = "";

            try
            {
                try
                {
                    //	Look for the first two characters "S0", 1st char has LSB = 1
                    if ( reader.Read()!='S' ) 					throw new Exception();
                    if ( reader.Read()!='0' ) 					throw new Exception();

                    //	Read # hex bytes in record; count field + data field + checksum field
                    int count = ReadSByte(reader);

                    // The checksum is the low byte of the sum of count, address, data and checksum
                    // bytes, so summing all but the last byte and complementing must equal the
                    // stored checksum.
                    UInt16 checksum	= (UInt16)count;		//	count the count field in the checksum

                    bool skipping = true;
                    bool stopping = false;

                    // count includes the trailing checksum byte, so the loop reads count-1 bytes
                    // and the checksum is read separately afterwards.
                    for ( int i=0; i<count-1; i++ )
                    {
                        // Leading zero bytes (the address field and any padding) are skipped; the
                        // first zero after text ends the description, but every byte still feeds
                        // the checksum.
                        byte b = ReadSByte(reader); 		// addr + Data + cs
                        checksum += b;
                        if ( skipping && b==0 )
                            continue;

                        skipping = false;

                        if ( b==0 )
                            stopping = true;

                        if ( !stopping )
                            desc += (char) b;
                    }

                    //	Read checksum and complement
                    byte ff		= (byte)~checksum;
                    byte chksm	= ReadSByte(reader);
                    // A checksum mismatch only trips in debug builds; release builds accept the
                    // header regardless.
                    Debug.Assert( ff==chksm );

                    // Splitting into at most two parts keeps spaces inside the version text.
                    string[] fwDesc = desc.Split(new char[] { ' ' }, 2);

                    // A bare "MAP" header has no version text, so it is rewritten as type HDRMAP
                    // with an empty version so it still passes the two-field check below.
                    if (fwDesc[0] == "MAP")
                    {
                        fwDesc = new string[2];
                        fwDesc[0] = "HDRMAP";
                        fwDesc[1] = "";
                    }

                    // the first entry must be a valid firmware header. this and the version 
                    // is all we need. we do not know the contents of the data block

                    if ( fwDesc.Length>1 && fwDesc[0].StartsWith("HDR") )
                    {
                        string ft = fwDesc[0].Replace("HDR", "");

                        int slotnum = -1;

                        if ( ft.StartsWith("PANEL") )
                        {
                            //	here ft is e.g., PANEL01
                            slotnum = Convert.ToInt32(ft.Replace("PANEL", ""));
                            ft = "PANEL";
                        }

                        switch ( ft.Trim().ToLower() )
                        {
                            case "rack":
                                firmware = new RackFirmware(fileInfo, fwDesc[1]);
                                break;
                            case "panel":
                                firmware = new PanelFirmware(fileInfo, fwDesc[1], slotnum);
                                break;
                            default:		// all other firmware types
                                firmware = new Firmware(fileInfo, fwDesc[1]);
                                break;
                        }
                    }
                }
                catch ( Exception x )
                {
                    // Any malformed header, short read or bad hex digit lands here, and ReadFile
                    // then returns null instead of throwing.
                    Debug.WriteLine(x);
                }
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            return firmware;
        }	// ReadFile(..)

        /// <summary>
        /// Reads two hex characters as one byte, e.g. "1F" gives 31; throws if the stream ends
        /// early.
        /// </summary>
        public static byte ReadSByte( TextReader r )
        {
            char[] n = new char[2];

            if ( r.Read(n, 0, 2)!=2 )
                throw new Exception("Expected 2 characters");

            string s = ""+n[0]+n[1];

            return Convert.ToByte(s, 16);
        }

        protected Firmware(FileInfo fileInfo, string version)
        {
            _fileInfo = fileInfo;
            _version = version;
        }

        public FileInfo FileInfo
        {
            get { return _fileInfo; }
        }

        public string Filename
        {
            get { return _fileInfo.Name; }
        }

        public string Version
        {
            get { return _version; }
        }

        public override string ToString()
        {
            return _fileInfo.FullName;
        }

        public virtual string Description
        {
            get { return "Unknown type (but valid) " + BaseDescription; }
        }

        protected string BaseDescription
        {
            get { return "firmware - Version: " + Version; }
        }

        public string Details
        {
            get
            {
                return "Size: " + _fileInfo.Length + " bytes,   Last Modified: " + _fileInfo.LastWriteTime.ToLongDateString() + " : " + _fileInfo.LastWriteTime.ToLongTimeString();
            }
        }
    }	// class Firmware
}
