/*
 * Holds the SNMP settings of the agent, of global printer defaults and of a single printer, each
 * overriding Validate to report missing credentials. Every result names the nested member as
 * "V1Config.Community", "V3Config.Username" or "V3Config.AuthenticationPassphrase", so the message
 * key attaches to that field. The three classes differ in what activates a check: the agent uses
 * its two enable flags, the global config needs IsActive plus SelectedVersion, and the printer
 * config uses SelectedVersion alone. The methods are iterators, so the checks run only while the
 * caller enumerates the results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Security;

using BriteLio.Transport.ValidationRules.SNMP;
using BriteLio.Transport.Models.SNMP.V1;
using BriteLio.Transport.Models.SNMP.V3;

using BriteLio.Transport.Translation;

namespace BriteLio.Transport.Models.SNMP
{
    /// <summary>
    /// Class to model TP-Hub SNMP
    /// </summary>
    public class SnmpAgentConfig : ModelBase
    {
        /// <summary>
        /// Ist SNMP V1 aktiv 
        /// </summary>
        public bool V1Enabled { get; set; }
        /// <summary>
        /// Ist SNMP V3 aktiv
        /// </summary>
        public bool V3Enabled { get; set; }

        /// <summary>
        /// SNMP V1 Konfiguration
        /// </summary>
        public SnmpV1Config V1Config { get; set; }
        /// <summary>
        /// SNMP V3 Konfiguration
        /// </summary>
        public SnmpV3Config V3Config { get; set; }

        /// <summary>
        /// Validiert die Konfiguration
        /// </summary>
        /// <param name="validationContext">Prüfkontext</param>
        /// <returns>Liste von Validierung</returns>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Checked only while V1 is enabled, so an empty community on a disabled V1 passes.
            // IsNullOrEmpty lets a community of a single space through; length is limited
            // separately by the StringLength attribute on Community.
            if (V1Enabled && string.IsNullOrEmpty(V1Config.Community))
            {                
                yield return new ValidationResult(TranslationKey.SNMP_ERROR_GLOBAL_CONFIG_EMTPY_COMMUNITY.ToString(), new[] { $"{nameof(V1Config)}.{nameof(V1Config.Community)}" });
            }

            // V1 and V3 can be enabled together, and each check stands alone. For example, with
            // V3Enabled true, an empty Username and a null passphrase, two results are returned.
            if (V3Enabled && string.IsNullOrEmpty(V3Config.Username))
            {
                yield return new ValidationResult(TranslationKey.SNMP_ERROR_GLOBAL_CONFIG_EMTPY_USERNAME.ToString(), new[] { $"{nameof(V3Config)}.{nameof(V3Config.Username)}" });
            }

            if (V3Enabled && string.IsNullOrEmpty(V3Config.AuthenticationPassphrase))
            {
                yield return new ValidationResult(TranslationKey.SNMP_ERROR_GLOBAL_CONFIG_EMTPY_AUTH.ToString(), new[] { $"{nameof(V3Config)}.{nameof(V3Config.AuthenticationPassphrase)}" });
            }

            // Appends the ModelBase result, which is ValidationResult.Success, after the agent's
            // own errors.
            foreach (ValidationResult error in base.Validate(validationContext))
            {
                yield return error;
            }
        }
    }

    /// <summary>SNMP Globale Konfiguration eines Druckers</summary>
    public class SnmpGlobalConfig : ModelBase
    {
        /// <summary>Ist SNMP für diesen Drucker aktiv</summary>
        public bool IsActive { get; set; } = true;

        /// <summary>Die genutzte SNMP Version</summary>
        public SnmpVersion SelectedVersion { get; set; }

        /// <summary>Konfiguration für V1</summary>
        public SnmpV1Config V1Config { get; set; }

        /// <summary>Konfiguration für V3</summary>
        public SnmpV3Config V3Config { get; set; }

        ///<summary>Wird der SNMP Proxy für den Drucker verwendet</summary>
        public bool ProxyEnabled { get; set; }

        /// <summary>
        /// Nothing is checked while IsActive is false. Only the sub-config matching SelectedVersion
        /// is looked at: with V3 selected, an empty V1 community yields no result. Unlike the other
        /// two classes, no base results are added.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (IsActive && SelectedVersion == SnmpVersion.V1 && string.IsNullOrEmpty(V1Config.Community))
            {
                yield return new ValidationResult(TranslationKey.SNMP_ERROR_GLOBAL_CONFIG_EMTPY_COMMUNITY.ToString(), new [] {$"{nameof(V1Config)}.{nameof(V1Config.Community)}"} );
            }

            if (IsActive && SelectedVersion == SnmpVersion.V3 && string.IsNullOrEmpty(V3Config.Username))
            {
                yield return new ValidationResult(TranslationKey.SNMP_ERROR_GLOBAL_CONFIG_EMTPY_USERNAME.ToString(), new[] { $"{nameof(V3Config)}.{nameof(V3Config.Username)}" });
            }

            if (IsActive && SelectedVersion == SnmpVersion.V3 && string.IsNullOrEmpty(V3Config.AuthenticationPassphrase))
            {
                yield return new ValidationResult(TranslationKey.SNMP_ERROR_GLOBAL_CONFIG_EMTPY_AUTH.ToString(), new[] { $"{nameof(V3Config)}.{nameof(V3Config.AuthenticationPassphrase)}" });
            }
        }
    }


    /// <summary>SNMP Konfiguration eines Druckers</summary>
    public class SnmpPrinterConfig : ModelBase
    {
        /// <summary>Die genutzte SNMP Version</summary>
        public SnmpVersion SelectedVersion { get; set; }

        /// <summary>Konfiguration für V1</summary>
        public SnmpV1Config V1Config { get; set; }

        /// <summary>Konfiguration für V3</summary>
        public SnmpV3Config V3Config { get; set; }

        /// <summary>
        /// Like the global config but without IsActive. A SelectedVersion other than V1 or V3
        /// yields none of these errors.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (SelectedVersion == SnmpVersion.V1 && string.IsNullOrEmpty(V1Config.Community))
            {
                yield return new ValidationResult(TranslationKey.SNMP_ERROR_GLOBAL_CONFIG_EMTPY_COMMUNITY.ToString(), new[] { $"{nameof(V1Config)}.{nameof(V1Config.Community)}" });
            }

            if (SelectedVersion == SnmpVersion.V3 && string.IsNullOrEmpty(V3Config.Username))
            {
                yield return new ValidationResult(TranslationKey.SNMP_ERROR_GLOBAL_CONFIG_EMTPY_USERNAME.ToString(), new[] { $"{nameof(V3Config)}.{nameof(V3Config.Username)}" });
            }

            if (SelectedVersion == SnmpVersion.V3 && string.IsNullOrEmpty(V3Config.AuthenticationPassphrase))
            {
                yield return new ValidationResult(TranslationKey.SNMP_ERROR_GLOBAL_CONFIG_EMTPY_AUTH.ToString(), new[] { $"{nameof(V3Config)}.{nameof(V3Config.AuthenticationPassphrase)}" });
            }

            // Base results come last, after any credential errors.
            foreach (ValidationResult error in base.Validate(validationContext))
            {
                yield return error;
            }
        }
    }

    /// <summary>Konfiguration des SNMP Proxy</summary>
    public class SnmpProxyConfig
    {
        /// <summary>Ist der SNMP Proxy aktiv</summary>
        public bool IsEnabled { get; set; }

        /// <summary>Ist der SNMP Agent aktiv</summary>
        public bool IsAgentEnabled { get; set; }
    }
}
