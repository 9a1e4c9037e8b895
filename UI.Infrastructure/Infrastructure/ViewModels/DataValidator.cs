/*
 * Validation of a view model that names the properties to check and gives each one's error through
 * its indexer (the IDataErrorInfo form): Validate joins the errors, one a line, or returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.CyvaVik.UI.Infrastructure.ViewModels
{
    public interface IValidationSource
    {
        IEnumerable<string> PropertiesToValidate { get; }

        string this[string columnName] { get; }
    }

    public static class DataValidator
    {
        public static string Validate(IValidationSource source)
        {
            var errors = source.PropertiesToValidate.Select(name => source[name]).Where(error => !string.IsNullOrEmpty(error)).ToArray();
            return errors.Length == 0 ? null : string.Join(System.Environment.NewLine, errors);
        }
    }
}
