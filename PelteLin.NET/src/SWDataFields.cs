using System;
using System.Collections;

namespace PelteLin.NET
{
    /// <summary>
    /// The fields of one data record: one <code>SWDataField</code> per definition in
    /// <code>MyDefs</code>, at the same index.
    /// </summary>
    public class SWDataFields
    {
        ///<summary>The field definitions, shared with the other records of a collection</summary>
        private ArrayList defs;

        ///<summary>The fields, one per definition</summary>
        private SWDataField[] fields;

        /// <summary>
        /// Constructor creates one field per definition.
        /// </summary>
        /// <param name="theDefs">The list of <code>SWDataFieldDef</code>.</param>
        public SWDataFields(ArrayList theDefs)
        {
            defs = theDefs;
            fields = new SWDataField[defs.Count];
            for (int i = 0; i < fields.Length; i++)
                fields[i] = new SWDataField(this, i);
        }

        /// <summary>
        /// Public getter for the field definitions.
        /// </summary>
        /// <value>The list of <code>SWDataFieldDef</code>.</value>
        public ArrayList MyDefs
        {
            get { return defs; }
        }

        /// <summary>
        /// Public getter for all fields in the order of the definitions.
        /// </summary>
        public SWDataField[] Fields
        {
            get { return fields; }
        }

        /// <summary>
        /// Looks for a field by its name; the case does not matter.
        /// </summary>
        /// <param name="name">The fieldname of the definition.</param>
        /// <returns>The field; a name without definition throws a <code>PelteLinException</code>.</returns>
        public SWDataField getFieldByName(string name)
        {
            foreach (SWDataField f in fields)
            {
                if (String.Compare(f.FieldnameFromDef, name, true) == 0)
                    return f;
            }
            throw new PelteLinException("getFieldByName: field " + name + " is not defined.");
        }
    }
}
