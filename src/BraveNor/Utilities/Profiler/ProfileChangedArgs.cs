/*
 * Event data for profile changes. The base class carries the change type, section, entry and
 * value, all fixed at construction. A subclass adds a writable Cancel flag that handlers can set
 * and the code raising the event can read back afterwards.
 */
using System;

namespace BraveNor.Utilities.Profiler
{
    /// <summary>
    /// Profile change arguments class
    /// </summary>
    public class ProfileChangedArgs : EventArgs
    {
        /// <summary>
        /// These are set only in the constructor, so handlers cannot alter what the change
        /// describes.
        /// </summary>
        private readonly ProfileChangeType m_changeType;
        private readonly string m_section;
        private readonly string m_entry;
        /// <summary>
        /// Typed as object, so the value can be of any kind, including null, and readers must cast
        /// it.
        /// </summary>
        private readonly object m_value;

        /// <summary>
        /// Constructor
        /// </summary>
        public ProfileChangedArgs(ProfileChangeType changeType, string section, string entry, object value)
        {
            m_changeType = changeType;
            m_section = section;
            m_entry = entry;
            m_value = value;
        }

        #region Properties

        public ProfileChangeType ChangeType
        {
            get { return m_changeType; }
        }

        public string Section
        {
            get { return m_section; }
        }

        public string Entry
        {
            get { return m_entry; }
        }

        public object Value
        {
            get { return m_value; }
        }

        #endregion
    }
    /// <summary>
    /// Should allow the changing to be cancelled
    /// </summary>
    public class ProfileChangingArgs : ProfileChangedArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProfileChangingArgs(ProfileChangeType changeType, string section, string entry, object value)
            : base(changeType, section, entry, value)
        {

        }

        /// <summary>
        /// Starts false, so nothing is cancelled unless a handler sets it. Later writes overwrite
        /// earlier ones, so the last handler's value wins.
        /// </summary>
        private bool m_cancel;

        public bool Cancel
        {
            get
            {
                return m_cancel;
            }
            set
            {
                m_cancel = value;
            }
        }
    }
}
