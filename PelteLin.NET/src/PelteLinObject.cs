using System;

namespace PelteLin.NET
{
    /// <summary>
    /// A persistent object: one row of the table of its collection, whose columns are read
    /// and written through <code>SWDataField</code>s. <code>initObject</code> attaches it to
    /// the collection's field definitions.
    /// </summary>
    public class PelteLinObject
    {
        ///<summary>States of an object</summary>
        public const int STATE_NEW = 1;
        public const int STATE_STORED = 2;
        public const int STATE_DELETED = 4;

        ///<summary>The collection whose table and definitions the object uses</summary>
        private PelteLinCollection collection;

        ///<summary>The fields of the row</summary>
        private SWDataFields fields;

        ///<summary>The state of the object, one of the STATE_ constants</summary>
        private int fState;

        /// <summary>
        /// Default constructor; <code>initObject</code> must follow before the fields are used.
        /// </summary>
        public PelteLinObject()
        {
        }

        /// <summary>
        /// The state of the object: <code>STATE_NEW</code> (not yet in the database),
        /// <code>STATE_STORED</code> (stored or loaded), <code>STATE_DELETED</code> (removed;
        /// it is not stored again).
        /// </summary>
        public int State
        {
            get { return fState; }
            set { fState = value; }
        }

        /// <summary>
        /// Public getter for the collection the object was initialized with.
        /// </summary>
        public PelteLinCollection Collection
        {
            get { return collection; }
        }

        /// <summary>
        /// Public getter for all fields in the order of the definitions.
        /// </summary>
        public SWDataField[] Fields
        {
            get { return fields.Fields; }
        }

        /// <summary>
        /// Attaches the object to a collection: it gets one NULL field per field definition of
        /// the collection and the state <code>STATE_NEW</code>. It is not added to the collection.
        /// </summary>
        /// <param name="coll">The collection whose definitions are used.</param>
        public virtual void initObject(PelteLinCollection coll)
        {
            collection = coll;
            fields = new SWDataFields(coll.MyDefs);
            State = STATE_NEW;
        }

        /// <summary>
        /// Looks for a field by its name; the case does not matter.
        /// </summary>
        /// <returns>The field; an unknown name throws a <code>PelteLinException</code>.</returns>
        public SWDataField getFieldByName(string name)
        {
            if (fields == null)
                throw new PelteLinException("getFieldByName: object is not initialized.");
            return fields.getFieldByName(name);
        }

        /// <summary>
        /// Stores the object: a new one is inserted and gets its identity, a stored one has its
        /// changed fields updated. Subclasses override it to store their dependent rows as well.
        /// </summary>
        /// <returns>True on success, false if the database gave an error (logged).</returns>
        public virtual bool storeAllData(SJDBProperty dbp)
        {
            return collection.storeObject(this, dbp);
        }
    }
}
