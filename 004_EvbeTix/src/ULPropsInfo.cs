/*
 * Looks up an install directory in the local-machine registry, reads a text file in it line by
 * line, and stores the recognised "key:" entries in public static fields that start out null.
 * ReadULPropsFile must run before those fields, or the method that opens the website, are of any
 * use, since nothing else in the class sets them.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class ULPropsInfo
    {
        #region Variables

        /// <summary>
        /// Each field stays null until ReadULPropsFile finds its key, and keeps its previous value
        /// if a later read lacks that key.
        /// </summary>
        public static String companyName;
        public static String phoneNumber;
        public static String faxNumber;
        public static String address1;
        public static String address2;
        public static String email;
        public static String website;

        #endregion Variables

        #region Public Functions 
        /// <summary>
        /// Returns the RootDir value as a string. It returns an empty string when the key is
        /// missing, since GetValue is then skipped, or when the value is absent, since
        /// Convert.ToString of null gives empty.
        /// </summary>
        public static string GetInstallPath()
        {
            string softwareSubFolder = "Software\\Universal Library";

            // If the system is a 64-bit system, 
            // use the "Wow6432Node" key to find the 32-bit ML binaries
            if (IntPtr.Size == 8)
            {
                // IntPtr.Size reflects the running process, so only a 64-bit process takes this
                // branch.
                softwareSubFolder = "Software\\Wow6432Node\\Universal Library";
            }

            RegistryKey ulKey = Registry.LocalMachine.OpenSubKey
                (softwareSubFolder);
            Object rootDir = "";
            if (ulKey != null)
                rootDir = ulKey.GetValue("RootDir");
            return Convert.ToString(rootDir);
        }

        public static void ReadULPropsFile()
        {
            // The path is joined with no separator, so RootDir must end in one for the file to be
            // found.
            string fileName = GetInstallPath() + "ULProps.txt";
            
            try
            {
                string sRead;

                TextReader tr = new StreamReader(fileName);

                while ((sRead = tr.ReadLine()) != null)
                {
                    // The value begins after the first colon on the line. If the line has no
                    // colon, the whole line is taken.
                    int prefixLen = sRead.IndexOf(':') + 1;

                    // Keys are tested in this order and the first one contained wins; the match
                    // can be anywhere in the line, not only at its start.
                    if (sRead.Contains("company:"))
                        companyName = sRead.Substring(prefixLen);
                    else if (sRead.Contains("phone1:"))
                        phoneNumber = sRead.Substring(prefixLen);
                    else if (sRead.Contains("fax:"))
                        faxNumber = sRead.Substring(prefixLen);
                    else if (sRead.Contains("address1:"))
                        address1 = sRead.Substring(prefixLen);
                    else if (sRead.Contains("address2:"))
                        address2 = sRead.Substring(prefixLen);
                    else if (sRead.Contains("email:"))
                        email = sRead.Substring(prefixLen);
                    else if (sRead.Contains("website:"))
                        website = sRead.Substring(prefixLen);
                }
                tr.Close();
            }
            catch (Exception)
            {
                // throw a generic error to let the user know about the exception.
                string msg = String.Format("Unable to open the following Universal Library file;" +
                        "\n{0}\n\nPlease make sure that the Universal Library is properly installed.", fileName);

                // Any failure while opening or reading, including a missing file, is replaced by a
                // plain Exception naming the file, and the original exception is not kept.
                throw new Exception(msg);
            }
            
        }

        /// <summary>
        /// Does nothing while website is null or empty. Otherwise it appends a fixed path and
        /// passes the result to Process.Start, which opens it with the system's registered handler.
        /// </summary>
        public static void GoToTracerDAQProURL()
        {
            if (website != null && website != String.Empty)
            {
                string url = website + "/TracerDAQPro";
                System.Diagnostics.Process.Start(url);
            }
        }
        #endregion Public Functions

    }
}
