using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Resources;
using Mono.Cecil;

namespace Writer.Common
{
    /// <summary>
    /// Rebuilds one embedded .resources blob. Every existing entry is kept in order, and entries
    /// whose names appear in new_res get the new bytes.
    /// </summary>
    class ResFile
    {
        const string This_ResName = "belmeto_client.file.resources";
        SourceDataSet[] My_Resdata;
        struct SourceDataSet
        {
            public string Name;   //Name of the Resource
            public string Type;   //Type of the Resource
            public byte[] ResData;   //Resource Data
        }
        /// <summary>
        /// Replace resources.
        /// </summary>
        /// <param name="Path">Source file path.</param>
        /// <param name="new_res">new replacing resources</param>
        /// <param name="new_path">the path to save new file</param>
        public void ReplaceResource(string Path, Dictionary<string, byte[]> new_res, string new_path)
        {
            //Back up the data of the resources
            ReadResources(Path, This_ResName);
            //Read the assembly
            AssemblyDefinition ad = AssemblyDefinition.ReadAssembly(Path);
            //delete resources
            for (int i = 0; i <= ad.MainModule.Resources.Count - 1; i++)
            {
                // Only the first resource with this name is removed.
                if (ad.MainModule.Resources[i].Name == This_ResName)
                {
                    ad.MainModule.Resources.RemoveAt(i);
                    break;
                }
            }

            //add new reaources
            MemoryStream ms = new MemoryStream();
            ResourceWriter rw = new ResourceWriter(ms);
            // Keys in new_res with no matching existing entry are ignored. The original type
            // string is kept, so replacement bytes must already be in that type's serialized form.
            for (int i = 0; i < My_Resdata.Length; i++)
            {
                if (!new_res.ContainsKey(My_Resdata[i].Name))
                {
                    rw.AddResourceData(My_Resdata[i].Name, My_Resdata[i].Type, My_Resdata[i].ResData);
                }
                else
                {
                    rw.AddResourceData(My_Resdata[i].Name, My_Resdata[i].Type, new_res[My_Resdata[i].Name]);
                }
            }
            // ResourceWriter writes to the stream only on Generate or Close, so ms is empty until
            // this call.
            rw.Close();
            //Write In the resources
            EmbeddedResource er = new EmbeddedResource(This_ResName, ManifestResourceAttributes.Public, ms.ToArray());
            ad.MainModule.Resources.Add(er);

            ad.Write(new_path);
            ad.Dispose();
            ms.Close();
        }

        private void ReadResources(string Path, string ResName)
        {
            // Path must load as .dll, .exe or .temp and contain ResName. Otherwise rns is null and
            // this line throws.
            string[] rns = Get_ResNames(Path, ResName);
            My_Resdata = new SourceDataSet[rns.Length];
            Stream ss = Load_Assembly(Path).GetManifestResourceStream(ResName);
            ResourceReader rr = new ResourceReader(ss);
            for (int i = 0; i < rns.Length; i++)
            {
                My_Resdata[i].Name = rns[i];
                rr.GetResourceData(My_Resdata[i].Name, out My_Resdata[i].Type, out My_Resdata[i].ResData);
            }
            rr.Close();
            ss.Close();
        }

        private string[] Get_ResNames(string FilePath, string ResourceName = "")
        {
            try
            {
                Assembly a = Load_Assembly(FilePath);
                if (a == null)
                {
                    return null;
                }

                // An empty name picks the last manifest resource.
                if (ResourceName == "")
                {
                    string[] resTableNames = a.GetManifestResourceNames();
                    ResourceName = resTableNames[resTableNames.Length - 1];
                }

                int index = 0;
                string[] returnString;
                Stream s = a.GetManifestResourceStream(ResourceName);
                ResourceReader r = new ResourceReader(s);
                System.Collections.IDictionaryEnumerator enumerator = r.GetEnumerator();
                // With no entries the result is a one-element array holding null. Each key grows
                // the array by one and copies the earlier names across.
                returnString = new string[1];
                enumerator.Reset();
                while (enumerator.MoveNext() == true)
                {
                    string[] tmpString = returnString;
                    returnString = new string[index + 1];
                    if (tmpString != null)
                    {
                        Array.Copy(tmpString, returnString, Math.Min(index + 1, tmpString.Length));
                    }
                    returnString[index] = (string)enumerator.Key;
                    index++;
                }
                r.Close();
                s.Close();
                return returnString;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The load method depends on the lowercased extension. Any other extension, or a load
        /// error, yields null.
        /// </summary>
        private Assembly Load_Assembly(string FilePath)
        {
            try
            {
                string ExtType = Path.GetExtension(FilePath).ToLower();
                Assembly aResult;
                switch (ExtType)
                {
                    case ".dll":
                        aResult = Assembly.LoadFrom(FilePath);
                        break;
                    case ".exe":
                    case ".temp":
                        aResult = Assembly.LoadFile(FilePath);
                        break;
                    default:
                        aResult = null;
                        break;
                }
                return aResult;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// generate a resource(sting a file path) from the source file.
        /// </summary>
        /// <param name="Path">the path of the file</param>
        /// <returns>resource string</returns>
        public static byte[] Get_ResourceFromFile(string Path)
        {
            byte[] FileBuffer = File.ReadAllBytes(Path);
            // The output is a 4-byte length prefix in BitConverter byte order, followed by the
            // file. A 10-byte file becomes 14 bytes starting 0A 00 00 00 on a little-endian
            // machine.
            byte[] lenbuffer = BitConverter.GetBytes(FileBuffer.Length);

            byte[] ByteResource = new byte[FileBuffer.Length + 4];
            for(int i=0; i<ByteResource.Length; i++)
            {
                if (i <= 3)
                {
                    ByteResource[i] = lenbuffer[i];
                }
                else
                {
                    ByteResource[i] = FileBuffer[i - 4];
                }
            }
            return ByteResource;
        }
        /// <summary>
        /// generate a resource(sting a file stream) from the source file stream.
        /// </summary>
        /// <param name="FileData">file data</param>
        /// <returns>resource string</returns>
        public static byte[] FormatResourceFromStream(byte[] FileData)
        {
            // Same layout as Get_ResourceFromFile, built from bytes already in memory.
            byte[] lenbuffer = BitConverter.GetBytes(FileData.Length);

            byte[] ByteResource = new byte[FileData.Length + 4];
            for (int i = 0; i < ByteResource.Length; i++)
            {
                if (i <= 3)
                {
                    ByteResource[i] = lenbuffer[i];
                }
                else
                {
                    ByteResource[i] = FileData[i - 4];
                }
            }
            return ByteResource;
        }
    }
}
