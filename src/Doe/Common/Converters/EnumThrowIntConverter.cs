/*
 * Type converter that shows an int-based enumeration as globalized names in a property grid while
 * exchanging plain Int32 values. A name is turned into a value by scanning the enumeration. The
 * drop-down list holds either every enumeration value or an IList property of the edited object,
 * matched to the edited property through a dictionary from AttributesUtils. Subclasses can filter
 * that list in OnTakeStandardValues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.Converters
{
   public class EnumThrowIntConverter<TEnum> : Int32Converter
   {
      /// <summary>
      /// The constructor throws for any TEnum that is not an enumeration, is marked with
      /// FlagsAttribute, or is not backed by int.
      /// </summary>
      public EnumThrowIntConverter() : base()
      {
         Type l_tType = typeof(TEnum);

         if(!l_tType.IsSubclassOf(typeof(Enum)))
         {
            throw new ArgumentException("Type parameter must be an enumeration.","TEnum");
         }

         if(l_tType.GetCustomAttributes(typeof(System.FlagsAttribute),false).Length>0)
         {
            throw new NotImplementedException("Not implemented for type parameter 'TEnum' that is a flag enumeration.");
         }

         if(Enum.GetUnderlyingType(l_tType)!=typeof(int))
         {
            throw new NotImplementedException("Not implemented for type parameter 'TEnum' that is not Int32 enumeration.");
         }
      }

      public override bool CanConvertFrom(ITypeDescriptorContext context,Type sourceType)
      {
         if(sourceType==typeof(string))
         {
            return true;
         }

         return base.CanConvertFrom(context,sourceType);
      }

      public override object ConvertFrom(ITypeDescriptorContext context,System.Globalization.CultureInfo culture,object value)
      {
         if(value!=null && value.GetType()==typeof(string))
         {
            Array l_aYalues = Enum.GetValues(typeof(TEnum));
            int i = 0;
            for(;i<l_aYalues.Length;i++)
            {
               // Each member's globalized name is compared with the text, and the loop stops at
               // the first match; if none matches, i ends at Length.
               if(((Enum)Enum.ToObject(typeof(TEnum),l_aYalues.GetValue(i))).GetGlobalizedName().Equals(value))
               {
                  break;
               }
            }
            if(i<l_aYalues.Length)
            {
               return Convert.ToInt32(l_aYalues.GetValue(i));
            }
            else
            {
               // An unknown name returns 0 instead of throwing.
               return 0;
            }
         }
         return base.ConvertFrom(context,culture,value);
      }

      public override bool CanConvertTo(ITypeDescriptorContext context,Type t)
      {
         if(t==typeof(string))
         {
            return true;
         }

         return base.CanConvertTo(context,t);
      }

      public override object ConvertTo(ITypeDescriptorContext context,System.Globalization.CultureInfo culture,object value,Type destinationType)
      {
         if(destinationType==typeof(string) && value!=null)
         {
            // The value is turned back into TEnum first, so both ints and enum members convert to
            // their globalized names.
            string l_s = ( ( Enum )Enum.ToObject( typeof(TEnum),value ) ).GetGlobalizedName();
            return l_s;
         }

         return base.ConvertTo(context,culture,value,destinationType);
      }

      public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
         IList l_ilst = null;
         string l_s = null;
         IDictionary<string,string> l_idicssStandardValuesPropertiesNames = this.GetStandardValuesPropertiesNames(context);

         // This needs a non-null context with a PropertyDescriptor and an Instance; the dictionary
         // maps the edited property's name to the name of the list property to read.
         if(l_idicssStandardValuesPropertiesNames.TryGetValue(context.PropertyDescriptor.Name,out l_s))
         {
            Type l_tType = context.Instance.GetType();
            // Only a property of that name declared as IList is found; if it is missing or returns
            // null, an empty list is offered.
            PropertyInfo priPropertyInfo = l_tType.GetProperty(l_s,typeof(IList));

            if(priPropertyInfo!=null)
            {
               l_ilst = (IList)priPropertyInfo.GetValue(context.Instance,null);
            }

            if(l_ilst==null)
            {
               l_ilst = new TEnum[0];
            }
         }
         else
         {
            l_ilst = (TEnum[])Enum.GetValues(typeof(TEnum));
         }
         l_ilst = this.OnTakeStandardValues(context,l_ilst);

         return new TypeConverter.StandardValuesCollection(l_ilst);
      }

      public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
      {
         return true;
      }

      public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
      {
         TypeConverter.StandardValuesCollection l_svc = GetStandardValues(context);
         // Standard values count as supported only when the list has at least one entry, so an
         // empty related list turns off the drop-down.
         return l_svc.Count>0;
      }

      public override bool IsValid(ITypeDescriptorContext context,object value)
      {
         // A value is valid when a context is given and converting it to text produces a non-null
         // name.
         if(context != null && ConvertTo(context, null, value, typeof(string)) != null)
         {
            return true;
         }

         return false;
      }


      protected virtual IList OnTakeStandardValues(ITypeDescriptorContext context, IList ilst)
      {
        return ilst;
      }
      
      IDictionary<string,string> _idicssStandardValuesPropertiesNames;
      private IDictionary<string,string> GetStandardValuesPropertiesNames(ITypeDescriptorContext context)
      {
         // The dictionary is built once, from the type of the first instance seen with a non-null
         // context, and reused for every later call on this converter.
         if(_idicssStandardValuesPropertiesNames == null && context != null)
         {
           _idicssStandardValuesPropertiesNames = AttributesUtils.GeRelatedPropertiesPairsDictionary(context.Instance.GetType());
         }
         return _idicssStandardValuesPropertiesNames;
      }
   }
}
