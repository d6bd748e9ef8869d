namespace Quest.Toad.SqlServer.Doe.Common.Converters
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Reflection;

    using Quest.Toad.SqlServer.Doe.Common.Enums;

    /// <summary>
    /// Specialized <see cref="TypeConverter"/> for enumerations. Extends the base enum converter
    /// by excluding the default value wherever applicable.
    /// </summary>
    /// <remarks>
    /// If the instance being edited has an ActionType property of type
    /// <see cref="EnumActionType"/> and it is set to Copy, the first standard value
    /// matching the excluding default value comparer is removed from the list.
    /// </remarks>
    /// <typeparam name="TEnum">The type of the enum to convert.</typeparam>
    internal sealed class EnumThrowIntWDefaultConverter<TEnum> : EnumThrowIntConverter<TEnum>
    {
        #region implemented abstract members of TypeConverter/EnumConverter

        /// <summary>
        /// Hides the default value from the drop-down when the edited instance has an
        /// EnumActionType property named ActionType that is set to Copy. Instances without that
        /// property get the list unchanged.
        /// </summary>
        protected override IList OnTakeStandardValues(ITypeDescriptorContext context, IList ilst)
        {
            // if copy action, don't show the default value
            Type srcType = context.Instance.GetType();
            PropertyInfo pActType = srcType.GetProperty("ActionType", typeof(EnumActionType));
            if (pActType != null)
            {
                var type = (EnumActionType)pActType.GetValue(context.Instance, null);
                if (type == EnumActionType.Copy)
                {
                    // remove the default value
                    
                    int indexToExclude;
                    // Finds the first entry whose text matches the excluding default comparer. If
                    // none matches, the index ends at ilst.Count and nothing is removed.
                    for (indexToExclude = 0; indexToExclude < ilst.Count; indexToExclude++)
                    {
                        if (ExcludingDefaultStringValueComparer.SingletonInstance.Equals(ilst[indexToExclude].ToString()))
                        {
                            break;
                        }
                    }

                    if (indexToExclude < ilst.Count)
                    {
                        // A read-only or fixed-size list cannot have RemoveAt called on it, so a
                        // copy one element shorter is built instead. For example, five values with
                        // index 2 excluded give a four-element array in the original order.
                        if (ilst.IsReadOnly || ilst.IsFixedSize)
                        {
                            var newList = new TEnum[ilst.Count - 1];
                            int c = 0;
                            for (int i = 0; i < ilst.Count; i++)
                            {
                                if (i != indexToExclude)
                                {
                                    newList[c++] = (TEnum)ilst[i];
                                }
                            }

                            ilst = newList;
                        }
                        else
                        {
                            ilst.RemoveAt(indexToExclude);
                        }
                    }
                }
            }

            return ilst;
        }

        #endregion
    }
}
