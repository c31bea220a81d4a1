/*
 * Provides a serializable base entity that carries a change state and a validation state, both
 * starting as Original. It also offers DBNull-aware conversion helpers, a deep copy made by a
 * binary serialize and deserialize round trip, and a reflection-based check of whether two
 * entities' public property values differ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ObreTia.Entities
{

    public enum ItemState
    {
        Original,
        Inserted,
        Updated,
        Deleted
    }

    public enum ItemValidationState
    {
        Original,
        Valid,
        NotValid
    }

    [Serializable]
    public abstract class BaseEntity : IComparer<BaseEntity>
    {
        /// <summary>
        /// Binary serialization skips this field, so an entity returned by Clone holds null here.
        /// </summary>
        [NonSerialized]
        private List<System.ComponentModel.PropertyDescriptor> _props = null;

        private ItemState _state = ItemState.Original;
        public ItemState State
        {
            get { return _state; }
            set { _state = value; }
        }

        private ItemValidationState _validationState = ItemValidationState.Original;
        public ItemValidationState ValidationState
        {
            get { return _validationState; }
            set { _validationState = value; }
        }

        /// <summary>
        /// These behave the same as the public BaseFactory helpers, and callers get only a compiler
        /// warning.
        /// </summary>
        [Obsolete("These methods were moved to the BaseFactory.",false)]
        protected static int GetIntValue(object val)
        {
            return val == DBNull.Value ? 0 : Convert.ToInt32(val);
        }

        [Obsolete("These methods were moved to the BaseFactory.", false)]
        protected static decimal GetDecimalValue(object val)
        {
            return val == DBNull.Value ? 0 : (decimal)val;
        }

        [Obsolete("These methods were moved to the BaseFactory.", false)]
        protected static string GetStringValue(object val)
        {
            return val == DBNull.Value ? "" : (string)val;
        }

        [Obsolete("These methods were moved to the BaseFactory.", false)]
        protected static DateTime GetDateTimeValue(object val)
        {
            return val == DBNull.Value ? DateTime.MinValue : (DateTime)val;
        }

        /// <summary>
        /// Unlike its siblings, this one is not marked obsolete, so calls to it raise no warning.
        /// </summary>
        protected static bool GetBoolValue(object val)
        {
            return val == DBNull.Value ? false : Convert.ToBoolean(val);
        }

        /// <summary>
        /// Returns a deep copy of source, or null for a null source. The runtime type of source and
        /// every object it references must be serializable, or Serialize throws. The copy keeps
        /// State and ValidationState.
        /// </summary>
        public static BaseEntity Clone(BaseEntity source)
        {
            if (!typeof(BaseEntity).IsSerializable)
            {
                throw new ArgumentException("The Clone function works on serializable entities only", "source");
            }

            if (ReferenceEquals(source, null))
            {
                return null;
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new MemoryStream();
            using (stream)
            {
                formatter.Serialize(stream, source);
                // The stream is rewound because Deserialize reads from the current position, which
                // is the end after writing.
                stream.Seek(0, SeekOrigin.Begin);
                return (BaseEntity)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// Acts as an equality test, not an ordering: it returns -1 at the first public property
        /// whose values differ by Equals, else 0, and never 1. Properties that are null on either
        /// side are skipped. State is compared too, so equal data marked Original versus Updated
        /// gives -1.
        /// </summary>
        public int Compare(BaseEntity orgObj, BaseEntity updObj)
        {
            object orgVal;
            object updVal;
            foreach (PropertyInfo pInfo in orgObj.GetType().GetProperties())
            {
                orgVal = pInfo.GetValue(orgObj, null);
                updVal = updObj.GetType().GetProperty(pInfo.Name).GetValue(updObj, null);
                if (orgVal == null || updVal == null)
                {
                    continue;
                }
                if (!orgVal.Equals(updVal))
                    return -1;
            }

            return 0;
        }
    }
}
