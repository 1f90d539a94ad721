using System;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// This is a base class that all setting files should inherit.
    /// It implements most (and often all) of the basic functionality of a setting file class.
    /// This allows subclasses to implement all low-level, format specific interface methods, while
    /// relaying all calls "up" in the setting file class hierarchy for the rest.
    /// </summary>
    internal abstract class SettingFileBase : DisposableObject, ISettingIOFile
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used; Root and GetNodeAt then give null
        /// rather than throwing.
        /// </summary>
        protected ISettingNode root;

        private System.Text.Encoding defaultEncoding = System.Text.Encoding.UTF8;

        private string sFileName;


        protected SettingFileBase()
        {
        }


        protected SettingFileBase(ISettingNode root)
        {
            Ensure.IsNotNull(root, "root");

            this.root = root;
        }


        /// <summary>
        /// Disposing is raised before the file name and root are cleared, so its handlers can still
        /// read them.
        /// </summary>
        protected override void Dispose(bool bIsDisposing)
        {
            if(!this.IsDisposed)
            {
                this.RaiseDisposing(bIsDisposing);

                this.sFileName = null;
                this.root      = null;
                
                // Dropping the load handlers lets subscribers be collected even if something still
                // holds this disposed file.
                this.Loading = null;
                this.Loaded  = null;
            }

            base.Dispose(bIsDisposing);
        }

        /*******************************************************************************************************/
        /* Root node access.                                                                                   */
        /*******************************************************************************************************/

        /// <summary>
        /// Retrieves the root node of the file. This is the default entry-point into the setting tree.
        /// </summary>
        public ISettingNode Root
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");

                return this.root;
            }
        }


        public ISettingNode GetNodeAt(SettingPath path)
        {
            // A file without a root still rejects a null path, so a null path throws whether or
            // not a root is set.
            if(this.root == null)
            {
                Ensure.IsNotNull(path, "path");

                return null;
            }

            return this.root.GetNodeAt(path);
        }

        /*******************************************************************************************************/
        /* Default encoding.                                                                                   */
        /*******************************************************************************************************/

        /// <summary>
        /// Gets and sets the default encoding used whenever reading/writing a file.
        /// If a file has an associated encoding field, such as "UTF-8" in XML, then it will
        /// be mapped to a suitable encoding object, and it will be used instedad.
        /// </summary>
        public System.Text.Encoding DefaultEncoding
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");

                return this.defaultEncoding;
            }


            set
            {
                // Null is rejected here so the parameterless ReadFile and WriteFile always pass a
                // real encoding to the subclass.
                Ensure.IsNotNull(value, "value");
                Ensure.IsNotDisposed(this, "this");

                this.defaultEncoding = value;
            }
        }

        /*******************************************************************************************************/
        /* File writing/reading methods.                                                                       */
        /*******************************************************************************************************/

        /// <summary>
        /// Reads the file using the specified encoding.
        /// </summary>
        public abstract void ReadFile(System.Text.Encoding encoding);


        /// <summary>
        /// Writes the file using the specified encoding.
        /// </summary>
        public abstract void WriteFile(System.Text.Encoding encoding);


        /// <summary>
        /// Reads the file using the default encoding.
        /// </summary>
        /// <remarks>
        /// This method exists only because C# does not allow default arguments in the interface.
        /// </remarks>
        public void ReadFile()
        {
            // Goes through the property rather than the field, so calling this on a disposed file
            // throws before the subclass is reached.
            this.ReadFile(this.DefaultEncoding);
        }


        public event EventHandler Loading;
        public event EventHandler Loaded;
        
        /// <summary>
        /// Writes the file using the default encoding.
        /// </summary>
        /// <remarks>
        /// This method exists only because C# does not allow default arguments in the interface.
        /// </remarks>
        public void WriteFile()
        {
            this.WriteFile(this.DefaultEncoding);
        }


        public event EventHandler Saving;
        public event EventHandler Saved;


        protected void OnLoading()
        {
            // Raising with no subscribers would throw, so the handler is checked for null first.
            if(Loading != null)
                Loading(this, System.EventArgs.Empty);
        }


        protected void OnLoaded()
        {
            if(Loaded != null)
                Loaded(this, System.EventArgs.Empty);
        }


        protected void OnSaving()
        {
            if(Saving != null)
                Saving(this, System.EventArgs.Empty);
        }


        protected void OnSaved()
        {
            if(Saved != null)
                Saved(this, System.EventArgs.Empty);
        }

        /*******************************************************************************************************/
        /* File name property.                                                                                 */
        /*******************************************************************************************************/

        /// <summary>
        /// Gets and sets the associated file on the file system.
        /// </summary>
        public string FilePath
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");

                return this.sFileName;
            }


            set
            {
                Ensure.IsNotDisposed(this, "this");
                // Null, empty and whitespace-only paths are rejected, so a set FilePath always
                // holds a usable name.
                Ensure.IsNotNullOrEmptyOrHollow(value, "value");

                this.sFileName = value;
            }
        }
    }
}
