/*
 * Copies Code, Name, Id and Inactive from any IReferenceData into a new ReferenceData for the
 * view. On the way back it copies those four fields from a ReferenceData into a new instance of
 * the binding's target type.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Client.Infrastructure.Converters
{
    public class ReferenceDataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // A new object is built on every conversion, so the view holds a copy rather than
                // the source instance.
                return new ReferenceData
                           {
                               Code = ((IReferenceData)value).Code,
                               Name = ((IReferenceData)value).Name,
                               Id = ((IReferenceData)value).Id,
                               Inactive = ((IReferenceData)value).Inactive
                           };
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The target type must implement IReferenceData and have a public parameterless
            // constructor. A null value returns null.
            var retval = (IReferenceData)Activator.CreateInstance(targetType);
            if (value != null)
            {
                retval.Id = ((ReferenceData)value).Id;
                retval.Name = ((ReferenceData)value).Name;
                retval.Code = ((ReferenceData)value).Code;
                retval.Inactive = ((ReferenceData)value).Inactive;
                return retval;
            }
            return null;
            
        }
    }
}
