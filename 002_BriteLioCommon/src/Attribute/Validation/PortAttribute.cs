/*
 * Accepts ports from 1024 through 65535, except 5000 and 9001. The value is read through its
 * ToString text, so numeric strings work too.
 */
using System.ComponentModel.DataAnnotations;
using System.Net;

namespace BriteLio.Common.Attribute.Validation;

public class PortAttribute : ValidationAttribute
{
    public PortAttribute()
    {
        ErrorMessage = "ERROR_PORT_INVALID";
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        var failed = new ValidationResult(ErrorMessage);

        // Null always passes; there is no option to reject it.
        if (value is null)
        {
            return ValidationResult.Success;
        }

        // Text such as "8080.0" or " " fails int parsing.
        if (!int.TryParse(value.ToString(), out var port))
        {
            return failed;
        }

        // Ports below 1024 fail, so 80 is rejected.
        if (port < 1024 || port > IPEndPoint.MaxPort)
        {
            return failed;
        }

        foreach (var reservedPort in new[] { 5000, 9001 })
        {
            if (port == reservedPort)
            {
                return failed;
            }
        }

        return ValidationResult.Success;
    }
}
