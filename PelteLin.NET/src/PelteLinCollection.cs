using System;
using System.Collections;
using System.Data.SqlClient;
using System.Text;
using log4net;

namespace PelteLin.NET
{
    /// <summary>
    /// The base of a collection of persistent objects of one table. A subclass names the table,
    /// its identity column and the field definitions in the constructor, and overrides
    /// <code>newObject</code> if <code>loadCollFromDB</code> shall create its own object type:
    /// <code>public ToAcknowledges() : base("tblToAcknowledge", "idToAcknowledge", DEFS) {}</code>
    /// </summary>
    public class PelteLinCollection : CollectionBase
    {
        private static log4net.ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        ///<summary>The table name</summary>
        private string table;
        ///<summary>The identity column, set by the database on INSERT</summary>
        private string identity;
        ///<summary>The field definitions (<code>SWDataFieldDef</code>) of the table's columns</summary>
        private ArrayList defs;

        /// <summary>
        /// Constructor with the table, its identity column and the field definitions.
        /// </summary>
        /// <param name="theTable">The table name.</param>
        /// <param name="theIdentity">The identity column; it must have a definition.</param>
        /// <param name="theDefs">The list of <code>SWDataFieldDef</code>.</param>
        public PelteLinCollection(string theTable, string theIdentity, ArrayList theDefs)
        {
            table = theTable;
            identity = theIdentity;
            defs = theDefs;
        }

        /// <summary>
        /// Public getter for the field definitions.
        /// </summary>
        public ArrayList MyDefs
        {
            get { return defs; }
        }

        /// <summary>
        /// Public getter for the object at an index.
        /// </summary>
        public PelteLinObject this[int index]
        {
            get { return (PelteLinObject)List[index]; }
        }

        /// <summary>
        /// Adds an object that was initialized with this collection.
        /// </summary>
        public void Add(PelteLinObject obj)
        {
            List.Add(obj);
        }

        /// <summary>
        /// Creates an object for a loaded row; subclasses give their own type.
        /// </summary>
        protected virtual PelteLinObject newObject()
        {
            return new PelteLinObject();
        }

        /// <summary>
        /// Stores the row of every new or changed object of the collection (see
        /// <code>storeObject</code>); deleted objects are left out. Dependent rows are not written
        /// here but by the objects' <code>storeAllData</code>.
        /// </summary>
        /// <returns>True if all were stored, false at the first database error (logged).</returns>
        public virtual bool storeCollInDB(SJDBProperty dbp)
        {
            foreach (PelteLinObject obj in List)
            {
                if (obj.State != PelteLinObject.STATE_DELETED && !storeObject(obj, dbp))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Stores one object. A new object is inserted with its non-NULL fields and gets the
        /// identity the database gave; a stored one gets an UPDATE of its changed fields, if any.
        /// The identity and write-locked fields are never written. The values are given as
        /// parameters (see <code>getParameterValue</code>). Afterwards all fields count
        /// as unchanged and the state is <code>STATE_STORED</code>.
        /// </summary>
        /// <returns>True on success, false if the database gave an error (logged).</returns>
        public virtual bool storeObject(PelteLinObject obj, SJDBProperty dbp)
        {
            bool isNew = (obj.State == PelteLinObject.STATE_NEW);
            StringBuilder cols = new StringBuilder();
            StringBuilder vals = new StringBuilder();
            ArrayList pars = new ArrayList();
            foreach (SWDataField f in obj.Fields)
            {
                if (f.WriteLockedFromDef || String.Compare(f.FieldnameFromDef, identity, true) == 0 ||
                    (isNew ? f.Null : !f.Changed))
                    continue;
                string sep = (cols.Length > 0) ? ", " : "";
                string par = "@p" + pars.Count;
                cols.Append(sep).Append(f.FieldnameFromDef);
                vals.Append(sep).Append(isNew ? "" : f.FieldnameFromDef + " = ").Append(par);
                pars.Add(new SqlParameter(par, getParameterValue(f, (SWDataFieldDef)obj.Collection.MyDefs[f.Index], dbp)));
            }

            try
            {
                if (isNew || vals.Length > 0)
                {
                    string sql = isNew ? "INSERT INTO " + table + " (" + cols + ") VALUES (" + vals + "); SELECT SCOPE_IDENTITY()"
                        : "UPDATE " + table + " SET " + vals + " WHERE " + identity + " = @id";
                    log.Debug(sql);
                    using (SqlConnection con = dbp.openConnection())
                    using (SqlCommand cmd = new SqlCommand(sql, con))
                    {
                        cmd.Parameters.AddRange((SqlParameter[])pars.ToArray(typeof(SqlParameter)));
                        cmd.Parameters.AddWithValue("@id", obj.getFieldByName(identity).AsInteger);
                        object id = cmd.ExecuteScalar();
                        if (isNew)
                            obj.getFieldByName(identity).putAsInteger(Convert.ToInt32(id));
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("PelteLinCollection.storeObject(" + table + ") failed", e);
                return false;
            }

            foreach (SWDataField f in obj.Fields)
                f.setOrgData();
            obj.State = PelteLinObject.STATE_STORED;
            return true;
        }

        /// <summary>
        /// The value of a field as a parameter, as <code>SWDataField.getQueryString</code> writes
        /// it: NULL where that writes NULL, else the integer, the date in whole seconds or the
        /// text, scrambled if coded or else cut to the field size.
        /// </summary>
        /// <param name="f">The field.</param>
        /// <param name="def">The definition of the field.</param>
        /// <param name="dbp">The database properties.</param>
        /// <returns>The value of the parameter.</returns>
        private static object getParameterValue(SWDataField f, SWDataFieldDef def, SJDBProperty dbp)
        {
            if (f.getQueryString(dbp) == "NULL")
                return DBNull.Value;
            if (def.Datatype == SWDataFieldDef.INTEGER)
                return f.AsInteger;
            if (def.Datatype == SWDataFieldDef.DATETIME)
                return new DateTime(f.AsDate.Ticks - f.AsDate.Ticks % TimeSpan.TicksPerSecond);
            string sVal = f.AsString ?? "";
            if (def.Coded)
                return SWsecurity.scramble(sVal);
            return (def.Fieldsize > 0 && def.Fieldsize < sVal.Length) ? sVal.Substring(0, def.Fieldsize) : sVal;
        }

        /// <summary>
        /// Loads the rows of the table that meet a condition and adds them as stored objects.
        /// </summary>
        /// <param name="where">The condition, with parameters, i.e. "idToAcknowledge = @id".</param>
        /// <param name="pars">The values of the parameters of the condition.</param>
        /// <returns>The number of objects loaded. A database error throws.</returns>
        public virtual int loadCollFromDB(SJDBProperty dbp, string where, params SqlParameter[] pars)
        {
            StringBuilder cols = new StringBuilder();
            foreach (SWDataFieldDef def in defs)
                cols.Append((cols.Length > 0) ? ", " : "").Append(def.Fieldname);

            int count = 0;
            using (SqlConnection con = dbp.openConnection())
            using (SqlCommand cmd = new SqlCommand("SELECT " + cols + " FROM " + table + " WHERE " + where, con))
            {
                cmd.Parameters.AddRange(pars);
                using (SqlDataReader rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                    {
                        PelteLinObject obj = newObject();
                        obj.initObject(this);
                        foreach (SWDataField f in obj.Fields)
                            f.readFromRecord(rd);
                        obj.State = PelteLinObject.STATE_STORED;
                        Add(obj);
                        count++;
                    }
                }
            }
            return count;
        }
    }
}
