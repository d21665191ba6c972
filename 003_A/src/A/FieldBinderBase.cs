/*
 * Wraps a reflected field so VTL subclasses report its name as HE and a text built from its
 * declaring type and name as KE.
 */
using System.Reflection;
namespace A
{
    abstract class FieldBinderBase : VTL
    {
        protected FieldInfo field;
        protected FieldBinderBase(FieldInfo field)
        {
            this.field = field;
        }
        public override string HE { get { return field.Name; } }
        public override string KE
        {
            get
            {
                // The format string from LJM.EE gets the declaring type as argument 0 and the
                // field name as argument 1.
                return string.Format(LJM.EE(33389), field.DeclaringType,
                    field.Name);
            }
        }
    }
}
