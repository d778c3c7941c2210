using System;
using System.ComponentModel;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Automator.Runtime
{
    /// <summary>
    /// A document of the program, a solution or a workflow, saved as an XML file or as a row of
    /// the database.
    /// </summary>
    public abstract class RuntimeEntity : INotifyPropertyChanged
    {
        private Guid _id = Guid.Empty;
        private bool _modified;
        private readonly Log _log = new Log();

        public event PropertyChangedEventHandler PropertyChanged;
        public event ModifiedChangedHandler ModifiedChanged;

        /// <summary>
        /// The document's key in the database; empty for a file.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
        }

        /// <summary>
        /// The file's path, or the document's name in the database when Id is set.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// The name shown for the document. Setting it only tells the views to read it again.
        /// </summary>
        public virtual string Name
        {
            get { return FileName; }
            set { OnPropertyChanged("Name"); }
        }

        /// <summary>
        /// Whether the document has changes that are not saved.
        /// </summary>
        public bool Modified
        {
            get { return _modified; }
            set
            {
                _modified = value;
                if (ModifiedChanged != null)
                {
                    ModifiedChanged();
                }
                OnPropertyChanged("Name");
            }
        }

        public EntityExecutingState State { get; set; }

        public Log Log
        {
            get { return _log; }
        }

        /// <summary>
        /// The schema that a loaded document is checked against, or null.
        /// </summary>
        public XmlSchemaSet XSDSchema { get; set; }

        public string FileFormatCommentString { get; set; }

        /// <summary>
        /// The document's XML, as last loaded or serialized.
        /// </summary>
        public XDocument XML { get; set; }

        public void CreateId()
        {
            _id = Guid.NewGuid();
        }

        public void ClearId()
        {
            _id = Guid.Empty;
        }

        public abstract XDocument Serialize();

        /// <summary>
        /// Reads the document from XML; the base checks it against the schema and logs each error.
        /// </summary>
        protected virtual void Deserialize()
        {
            if (XSDSchema != null)
            {
                XML.Validate(XSDSchema, (sender, e) => Log.AddLog(LogMessageType.Error, e.Message));
            }
        }

        /// <summary>
        /// Loads the document from a file.
        /// </summary>
        public void Load(string path)
        {
            ClearId();
            FileName = path;
            XML = XDocument.Load(path);
            Deserialize();
            Modified = false;
        }

        /// <summary>
        /// Loads the document from a row of the database.
        /// </summary>
        public void Load(Guid id, string name, string xml)
        {
            _id = id;
            FileName = name;
            XML = XDocument.Parse(xml);
            Deserialize();
            Modified = false;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
