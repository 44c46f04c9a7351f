/*
 * Backs the new-spec dialog: it holds the spec name and description, derives the target .pspx path
 * in the project's spec sheet folder, and exposes validation flags a view can bind to. Every flag
 * and the path are computed on each read from the name, so setting SpecName raises change notices
 * for all of them. The constructor needs a project, whose spec folder is read once.
 */
using System;
using System.ComponentModel;
using System.IO;
using Autodesk.ProcessPower.P3dProjectParts;


namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// This is the View Model for the New Spec Dialog
    /// </summary>
    public class NewSpecDialogVM : INotifyPropertyChanged
    {
        #region Private Fields

        private String _SpecName;
        private String _SpecDesc;
        private PipingProject _PipingProject;
        private String _SpecsFolderPath;

        #endregion Private Fields


        #region Public Properies

        public String SpecName
        {
            get
            {
                return _SpecName;
            }

            // The dependent properties are recomputed on read, so these notices are what make
            // bound views refresh the path and every check after the name changes.
            set
            {
                _SpecName = value;
                RaisePropertyChanged( "SpecName" );
                RaisePropertyChanged( "SpecPath" );
                RaisePropertyChanged( "IsFileNameTaken" );
                RaisePropertyChanged( "IsFileNameTooLong" );
                RaisePropertyChanged( "IsFileNameInvalid" );
                RaisePropertyChanged( "IsValidFileName" );
            }
        }


        public String SpecPath
        {
            get
            {
                // With no name, the bare folder path is returned.
                if( String.IsNullOrEmpty( _SpecName ) )
                {
                    return _SpecsFolderPath;
                }

                // ChangeExtension replaces any typed extension: "A1.txt" and "A1" both become
                // "A1.pspx".
                String specFileName = Path.ChangeExtension( _SpecName, "pspx" );
                return Path.Combine( _SpecsFolderPath, specFileName );
            }
        }


        public String SpecDesc
        {
            get
            {
                return _SpecDesc;
            }

            set
            {
                _SpecDesc = value;
                RaisePropertyChanged( "SpecDesc" );
            }
        }


        public bool IsFileNameTaken
        {
            get
            {
                if( String.IsNullOrEmpty( SpecPath ) )
                {
                    return false;
                }

                // A name is taken if a file already exists at the target path, or if the project
                // already has a spec with that name. The name comes from the path, so typing
                // "A1.txt" looks up "A1".
                if( File.Exists( SpecPath ) )
                {
                    return true;
                }

                String specName = Path.GetFileNameWithoutExtension( SpecPath );
                if( _PipingProject.FindSpec( specName ) != null )
                {
                    return true;
                }

                return false;
            }
        }


        public bool IsFileNameTooLong
        {
            get
            {
                if( String.IsNullOrEmpty( SpecName ) )
                {
                    return false;
                }

                // Names of 128 characters or more are rejected, so 127 is the longest accepted.
                if( SpecName.Length >= 128 )
                {
                    return true;
                }

                return false;
            }
        }


        public bool IsFileNameInvalid
        {
            get
            {
                if( String.IsNullOrEmpty( SpecName ) )
                {
                    return false;
                }

                // Characters the OS forbids in file names are checked first. The name, with
                // trailing whitespace trimmed, then goes to AutoCAD's symbol-name validation, and
                // any exception it throws marks the name invalid.
                if( SpecName.IndexOfAny( Path.GetInvalidFileNameChars() ) >= 0 )
                {
                    return true;
                }

                try
                {
                    Autodesk.AutoCAD.DatabaseServices.SymbolUtilityServices.ValidateSymbolName( SpecName.TrimEnd(), false );
                }
                catch
                {
                    return true;
                }

                return false;
            }
        }


        public bool IsValidFileName
        {
            get
            {
                if( String.IsNullOrEmpty( _SpecName ) )
                {
                    return false;
                }

                // Empty names are not valid, even though each flag returns false for them.
                // IsFileNameInvalid is checked first, so a bad name never reaches the file-system
                // and project lookups.
                if( IsFileNameInvalid || IsFileNameTooLong || IsFileNameTaken )
                {
                    return false;
                }

                return true;
            }
        }

        #endregion Public Properies


        #region INotifyPropertyChanged Implementation

        protected void RaisePropertyChanged( String propertyName )
        {
            // Copying the handler to a local means a subscriber removed between the check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if( handler != null )
            {
                handler( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged Implementation


        #region Public Constructors / Destructors

        public NewSpecDialogVM( PipingProject pipingProject )
        {
            // pipingProject must not be null, because SpecSheetsDirectory is read here and
            // FindSpec is called on it later.
            _PipingProject = pipingProject;
            _SpecsFolderPath = pipingProject.SpecSheetsDirectory;
        }

        #endregion Public Constructors / Destructors
    }
}
