/*
 * Holds the name, folder and size of one scanned file, with the name split into stem and extension
 * at construction. FullPath is joined from Folder and Name each time it is read.
 */
using System.IO;

namespace SOLLATRA.Data
{
    class SmallFileObject
    {
        #region Properties

        public string Name { get; set; }
        public string NameWithoutExt { get; set; }
        public string ExtName { get; set; }
        public string Folder { get; set; }
        public long Size { get; set; }

        public string FullPath
        {
            get { return Path.Combine( this.Folder, this.Name ); }
        }

        #endregion


        /// <summary>
        /// Stem and extension come from folder joined with name, so "a.tar.gz" gives "a.tar" and
        /// ".gz". They are not updated if Name changes later.
        /// </summary>
        public SmallFileObject( string name, string folder, long size )
        {
            this.Name = name;
            this.NameWithoutExt = Path.GetFileNameWithoutExtension(Path.Combine(folder, name));
            this.ExtName = Path.GetExtension(Path.Combine(folder, name));
            this.Size = size;
            this.Folder = folder;
        }
    }
}
