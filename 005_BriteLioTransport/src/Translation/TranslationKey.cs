using System;

namespace BriteLio.Transport.Translation
{
    /// <summary>
    /// Enum of possible translation key
    /// </summary>
    public enum TranslationKey
    {
        /// <summary>
        /// Members have no explicit values, so each one's value is its position from zero.
        /// ADJECTIVE_EXPIRED is 0, AUTHENTICATION_FAILED is 1 and
        /// AUTHORIZATION_CONFIG_USERNAME_ERROR is 2. Inserting, removing or moving any member
        /// renumbers every member after it. Anything that keeps or exchanges these keys as integers
        /// would then resolve to a different text. Adding new members after the last one leaves all
        /// existing values unchanged.
        /// </summary>
        ADJECTIVE_EXPIRED,
        /// <summary>
        /// ToString() and Enum.Parse work on the member name, so AUTHENTICATION_FAILED.ToString()
        /// yields "AUTHENTICATION_FAILED". Renaming a member changes that string even though its
        /// integer value stays the same.
        /// </summary>
        AUTHENTICATION_FAILED,
        /// <summary>
        /// Casting an int to TranslationKey never throws, even when no member has that value.
        /// Enum.IsDefined is the check that tells a declared key from an arbitrary number. Removing
        /// a member here turns its old value into such an undeclared number.
        /// </summary>
        AUTHORIZATION_CONFIG_USERNAME_ERROR,

        // - BTN
        BTN_CHECK_SERVER,
        BTN_EDIT_INDIVIDUAL,
        BTN_RESET_TO_DEFAULT,
        BTN_SET_INDIVIDUAL,
        //--- CERT
        CERT_DESC,
        CERT_ERROR_IN_USE,
        CERT_HEAD,
        
        CERT_ITEM_CELL_ACTION_DESC,
        CERT_ITEM_CELL_IN_USE_DESC,
        CERT_ITEM_NOT_FOUND,

        CERT_LIST_COL_ACTION_DESC,
        CERT_LIST_COL_HASPK_DESC,
        CERT_LIST_COL_ISSUEDBY_DESC,
        CERT_LIST_COL_ISSUEDTO_DESC,
        CERT_LIST_COL_VALID_DESC,
        CERT_LIST_HEAD,

        CERT_SSL_CLIENT_MACHINE_DESC,
        CERT_SSL_CLIENT_TRUSTED_DESC,
        CERT_SSL_HEAD,
        CERT_SSL_SERVER_MACHINE_DESC,

        CERT_UNLOCK_DESC_1,
        CERT_UNLOCK_DESC_2,
        CERT_UNLOCK_HEAD,
        CERT_UNLOCK_PASSWORD_DESC,
        CERT_UNLOCK_REMOVE_CAPT,
        CERT_UNLOCK_UNLOCK_CAPT,

        CERT_UPLOAD_CAPT,
        CERT_UPLOAD_DESC,

        CHAP,
        // - CONNECTION_SERVICE
        CONNECTION_SERVICE_STATUS_CONNECTED,
        CONNECTION_SERVICE_STATUS_DISCONNECTED,
        CONNECTION_SERVICE_STATUS_DOWN,
        CONNECTION_SERVICE_STATUS_REFRESH,
        CONNECTION_SERVICE_STATUS_UP,

        COPYRIGHT,
        DEMO_VERSION,

        COPY_TO_CLIPBOARD,
        // DIALOGUE
        DIALOG_BACK,
        DIALOG_CURRENT_SETTINGS,
        DIALOG_CONTINUE,
        DIALOG_TIME_WARNING_HEAD,
        DIALOG_TIME_WARNING_DESCRIPTION,
        //Password Hint
        PASSWORD_HINT_DIALOG_TITLE,
        PASSWORD_HINT_DIALOG_DESC,
        PASSWORD_HINT_DIALOG_ACCEPT,
        PASSWORD_HINT_DIALOG_CANCEL,
        //Firmware Update (and update Secuity Dialog)
        FIRMWARE_UPDATE_DIALOG_TITLE,
        FIRMWARE_UPDATE_DIALOG_DESC,
        FIRMWARE_UPDATE_DIALOG_ACCEPT,
        FIRMWARE_UPDATE_DIALOG_CANCEL,
        FIRMWARE_UPDATE_ERROR_DIALOG_TITLE,
        FIRMWARE_UPDATE_ERROR_DIALOG_DESC,
        FIRMWARE_UPDATE_ERROR_DIALOG_RETRY,
        FIRMWARE_UPDATE_ERROR_DIALOG_DISMISS,

        // -- DISCOVER
        DISCOVER_ACTION_HIDE,
        DISCOVER_ACTION_SHOW,
        DISCOVER_ADD_PRINTER,
        DISCOVER_AUTO_ADD,
        DISCOVER_CLEAR,
        DISCOVER_HEADER,
        DISCOVER_HIDE_BLACKLISTED,
        DISCOVER_REFRESH,
        DISCOVER_SEARCH,
        DISCOVER_SHOW_BLACKLISTED,
        DISCOVER_SHOW_HIDDEN,
        DISCOVER_TH_ADDRESS,
        DISCOVER_TH_CHECKBOX,
        DISCOVER_TH_DATE,
        DISCOVER_TH_MANUFATURE, // typo unchanged for compatibility
        DISCOVER_TH_MODEL,
        DISCOVER_TH_NAME,
        DOOROPEN,
        EAPMD5,
        EAPTLS,
        EAP_ANONYMOUS,
        EAP_ANONYMOUS_HINT,
        EAP_AUTH_OPTION,
        EAP_AUTH_OPTION_PLACEHOLDER,
        EAP_CLIENT_CERT,
        EAP_CLIENT_CERT_PLACEHOLDER,
        EAP_DESC,
        EAP_HEAD,
        EAP_HEADER_TITLE,
        EAP_INNER_AUTH,
        EAP_INNER_AUTH_PLACEHOLDER,
        EAP_PASSWORD,
        EAP_ROOT_CERT,
        EAP_ROOT_CERT_PLACEHOLDER,
        EAP_TYPE,
        EAP_TYPE_PLACEHOLDER,
        EAP_USERNAME,
        EAP_IDENTITY_AUTO_HINT,
        //--- ERROR
        /// <summary>
        ///  An error occured trying to process the request. {{0}}.
        /// </summary>
        ERROR,
        /// <summary>
        ///  The webserver sends an Unauthorized access message
        /// </summary>
        ERROR_UNAUTHORIZED,
        ERROR_BACKUP_DATA_INVALID,
        ERROR_BACKUP_FILE_INVALID,
        /// <summary>
        /// If the bandwith is configured (not null) and the bandwidth is activated (using pull printing)
        /// the the bandwith must be at least 19200
        /// </summary>
        ERROR_BANDWIDTH_ACTIVATED_AND_TOO_LOW,
        ERROR_CERT_DOES_NOT_EXIST,
        ERROR_CERT_DUPLICATE,
        ERROR_CERT_FORMAT_NOT_RECOGNIZED,
        ERROR_CERT_IMPORT_FAILED,
        /// <summary>
        /// PEM certificates may provide a password otherwise it's empty if the certifate is already unlocked
        /// </summary>
        ERROR_CERT_PROTECTED_PASSWORD_EMPTY,
        /// <summary>
        /// PEM cert password was invalid
        /// </summary>
        ERROR_CERT_PROTECTED_PASSWORD_INVALID,
        ERROR_CERT_REMOVE_FAILED,
        /// <summary>
        /// An operation failed because a Certificate was missing
        /// </summary>
        ERROR_CERT_REQ_BUT_MISSING,
        /// <summary>
        /// E.G. If only ServerMachine and ClientMachine Cert are set, but not the root certificate. This would lead to an error.
        /// In the frontent the error will be when clicking the command button
        /// </summary>
        ERROR_CERT_SSL_INCOMPLETE,
        ERROR_CERT_UNLOCK_FAILED,
        ERROR_COMMAND_FAILED,
        /// <summary>
        /// Try to change something that is marked as not "DONE" and not changeable at this moment
        /// </summary>
        ERROR_COMMAND_NOT_DONE_YET,
        /// <summary>
        /// The cmdTriggerPath of a command was empty
        /// </summary>
        ERROR_COMMAND_PATH_EMPTY,
        /// <summary>
        /// If you try to change something that has been changed (actually hasChangedFlag is on) by another user
        /// </summary>
        ERROR_CONCURRENCY_CONFLICT,
        ERROR_CON_ACTIVE_AND_NOT_COMPLETE,
        ERROR_CON_RETRY,
        ERROR_COPIES_TO_PRINT_INVALID,
        ERROR_EAP_CLIENT_CERT,
        ERROR_EAP_INVALID_AUTH,
        ERROR_EAP_INVALID_INNER_AUTH,
        ERROR_EAP_INVALID_INNER_AUTH_TLS,
        ERROR_EAP_INVALID_TYPE,
        ERROR_EAP_PASSWORD_INVALID,
        ERROR_EAP_ROOT_CERT,
        ERROR_EAP_USERNAME_INVALID,
        
        ERROR_EZEEP_AUTHENTIATION,
        ERROR_EZEEP_INVALID_PAIRING,
        ERROR_EZEEP_PUBLISH,
        ERROR_EZEEP_PUBLISH_PRINTERS,
        /// <summary>
        /// The value of this member is set by its position, not by the 500 in its name. Moving it
        /// within the ERROR_EZEEP group changes its value and the values of everything declared
        /// after it.
        /// </summary>
        ERROR_EZEEP_500,
        ERROR_EZEEP_METHOD,
        ERROR_EZEEP_NETWORK_UNREACHABLE,
        ERROR_EZEEP_TPUID_ALREADY_EXISTS,
        ERROR_EZEEP_GENERAL,
        ERROR_FIELD_IS_REQUIRED,
        ERROR_FIRMWARE_UPDATE_CANT_WRITE,
        ERROR_FIRMWARE_UPDATE_FAILED,
        /// <summary>
        /// The trailing digits in ERROR_FIRMWARE_UPDATE_RC_1 through _6 are part of the names only.
        /// Their enum values come from their position in the list, so ERROR_FIRMWARE_UPDATE_RC_1
        /// does not equal 1.
        /// </summary>
        ERROR_FIRMWARE_UPDATE_RC_1,
        ERROR_FIRMWARE_UPDATE_RC_2,
        ERROR_FIRMWARE_UPDATE_RC_3,
        ERROR_FIRMWARE_UPDATE_RC_4,
        ERROR_FIRMWARE_UPDATE_RC_5,
        ERROR_FIRMWARE_UPDATE_RC_6,
        ERROR_FIRMWARE_UPDATE_TOO_LARGE,
        ERROR_HOSTNAME_DNS_INVALID,
        ERROR_HOSTNAME_DNS_IPV4_IPV6_INVALID,
        ERROR_HOSTNAME_INVALID_1,
        ERROR_HOSTNAME_INVALID_2,
        ERROR_HOSTNAME_IPV4_INVALID,
        ERROR_HOSTNAME_IPV4_IPV6_INVALID,
        ERROR_HOSTNAME_IPV6_INVALID,
        ERROR_INVALID_PRINTER_ID,
        ERROR_IPV4_ADDRESS_INVALID,
        ERROR_IPV6_ADDRESS_INVALID,
        /// <summary>
        /// Invalid wlan bssid
        /// </summary>
        ERROR_BSSID_INVALID,
        /// <summary>
        /// Invalid wlan ssid
        /// </summary>
        ERROR_SSID_INVALID,
        /// <summary>
        /// WlAN connection without a password, but not open authentication (n/a yet)
        /// </summary>
        ERROR_WLAN_ENCRYPTED_PASSWORD_INVALID,
        ERROR_LOADING,
        ERROR_MAX_JOBS_INVALID,
        ERROR_NETWORK_ADDRESS_IS_BROADCAST,
        ERROR_NETWORK_ADDRESS_IS_GATEWAY,
        ERROR_NETWORK_ADDRESS_IS_NETWORK,
        ERROR_NETWORK_DNSSRV1_EQ_DNSSRV2,
        ERROR_NETWORK_GATEWAY_IN_DIFFERENT_SUBNET,
        ERROR_NETWORK_GATEWAY_IS_BROADCAST,
        ERROR_NETWORK_GATEWAY_IS_NETWORK,
        /// <summary>
        /// Incomplete network, e.g. IPv4 is not fully configured
        /// </summary>
        ERROR_NETWORK_IS_INCOMPLETE,
        ERROR_OPERATION_FAILED,
        /// <summary>
        /// The old administrator password, which was specified when changing the password, was wrong
        /// </summary>
        ERROR_PASSWORD_CUR_INCORRECT,
        /// <summary>
        /// Password with invalid characters :-()]\/_ ^$#*?.+&gt;&lt;
        /// </summary>
        ERROR_PASSWORD_INVALID_CHARACTERS,
        ERROR_PASSWORD_LENGTH,
        ERROR_PASSWORD_NEW_EQUALS_OLD,
        /// <summary>
        /// Password and confirm password at PasswordChange are not the same
        /// </summary>
        ERROR_PASSWORD_NOT_MATCHING,
        /// <summary>
        /// When resetting or changing the administrator password, the old password was incorrect
        /// </summary>
        ERROR_PASSWORD_OLD_INCORRECT,
        ERROR_PORT_ALREADY_IN_USE,
        ERROR_PORT_INVALID,
        /// <summary>
        /// The port may not be changed, distinguish this error
        /// </summary>
        ERROR_PORT_INVALID_CONNECTIONSERVICE,
        ERROR_PP_INVALID_ROOT_CERT,
        ERROR_PP_USB_PORT,
        ERROR_PRINTER_ADDRESS_INCOMPLETE,
        ERROR_PRINTER_ADDRESS_INVALID,
        ERROR_PRINTER_DEFAULT_UIDX_INVALID,
        /// <summary>
        /// The printer is either not complete or has an invalid configuration
        /// </summary>
        ERROR_PRINTER_INVALID,
        ERROR_PRINTER_NAME_INVALID,

        ERROR_PRINTER_NOT_FOUND,
        ERROR_PRINTER_NOT_UNIQUE_NAME,
        ERROR_PRINTER_NOT_UNIQUE_UIDX,
        ERROR_PRINTER_QUEUE_INVALID,

        ERROR_PROXY_PORT_MISSING,
        ERROR_PROXY_HOST_MISSING,

        /// <summary>
        /// The webserver itself says, that the request failed
        /// </summary>
        ERROR_REQUEST_FAILED,
        ERROR_SHA1_HASH_INVALID,
        /// <summary>
        /// Maximum length of a string has been reached
        /// </summary>
        ERROR_DEFAULT_STRING_MAX_LENGTH,
        /// <summary>
        /// Either url or port set but not both at the same time (E.g. connectorService)
        /// </summary>
        ERROR_DALROTO_CON_CONFIG_INVALID,
        /// <summary>
        /// Default settings are not correct (invalid or missing settings)
        /// </summary>
        ERROR_DALROTO_DEF_CONFIG_INVALID,
        /// <summary>
        /// DalroTo Client could not be started, port conflicts with other services
        /// </summary>
        ERROR_DALROTO_PORT_CONFLICT,
        /// <summary>
        /// The file name was empty in the log configuration
        /// </summary>
        ERROR_DALROTO_LOG_CONFIG_INVALID,
        /// <summary>
        /// NGINX configuration could not be saved
        /// </summary>
        ERROR_NGINX_CONFIG,
        /// <summary>
        ///  Used when there is an internal error with the generic message
        /// </summary>
        ERROR_UNEXPECTED_ERROR,
        ERROR_UPLOAD_FAILED,
        /// <summary>
        /// File is too large to be uploaded to the server
        /// </summary>
        ERROR_UPLOAD_FAILED_TOO_LARGE,
        /// <summary>
        /// Invalid print server url supplied
        /// </summary>
        ERROR_URI_HOST_INVALID,
        ERROR_URI_INVALID,
        ERROR_URL_VALIDATION_INVALID,
        ERROR_VALIDATE_OBJECT,
        /// <summary>
        /// convert value in Json-Object
        /// </summary>
        ERROR_VALUE_CONVERSION,
        /// <summary>
        /// A value was unexpected, e.g. expected 0/1 but got 2 (used for zero conf switches)
        /// </summary>
        ERROR_VALUE_INCORRECT,
        ERROR_WRITE_TIMEOUT_INVALID,
        ERROR_RESTORE_INVALID,
        ERROR_PULLPRINTING_ENCRYPTED_PASSWORD_INVALID,
        /// <summary>
        /// ERROR_TIME_MINPOLL_GREATER_MAXPOLL and the two poll-interval keys after it must keep
        /// their exact spelling. Lookups by member name match character for character.
        /// </summary>
        ERROR_TIME_MINPOLL_GREATER_MAXPOLL,
        /// <summary>
        /// Invalid Minimum server poll interval
        /// </summary>
        ERRPR_TIME_MINPOLL_INVALID,
        /// <summary>
        /// Invalid Maximum server poll interval
        /// </summary>
        ERRPR_TIME_MAXPOLL_INVALID,
        EULA,
        EULA_LINK,
        EZEEP_BOX_HEAD,
        // - BUTTON
        EZEEP_BUTTON_CONNECT,
        EZEEP_BUTTON_CONNECT_DESC,
        EZEEP_BUTTON_DELETE,
        EZEEP_BUTTON_DELETE_DESC,
        EZEEP_BUTTON_RECONNECT,
        EZEEP_BUTTON_SIGNOUT,
        EZEEP_DELETE_INFO_TEXT,
        EZEEP_DELETE_INFO_LINK,
        EZEEP_BUTTON_SIGNOUT_DESC,
        EZEEP_CLIENT_ID,
        EZEEP_CONNECTOR_LABEL,
        EZEEP_HEAD,
        EZEEP_ORGANIZATION_LABEL,
        // - FIND_PRINTER (Zero Config)
        FIND_PRINTER_ERROR_AUTOADD,
        FIND_PRINTER_NEW_HINT,

        GLOBAL_SETTINGS,

        GTC,
        GTC_LINK,
        IDLE,
        INDIVIDUAL_SETTINGS,
        INPUTTRAYEMPTY,
        INPUTTRAYMISSING,
        ITEM_NOT_FOUND,
        JAMMED,
        LANG_ABBR_DE,
        LANG_ABBR_EN,
        LANG_NAME_DE,
        LANG_NAME_EN,
        LEGAL,
        LEGAL_LINK,
        LOADING,
        LOADING_SHORT,
        LOGFILE_HEAD,
        LOGIN_ACTION_DESC,
        LOGIN_WELCOME,
        LOGIN_DOWNLOAD1_HINT_DESC_2,
        LOGIN_DOWNLOAD2_HINT_DESC_2,
        LOGIN_DOWNLOAD3_HINT_DESC_2,
        LOGIN_DOWNLOAD_HINT_DESC,
        LOGIN_HEAD,
        LOGIN_PASSWORD_DESC,
        LOGIN_PASSWORD_HINT_DESC_1,
        LOGIN_PASSWORD_HINT_DESC_2,
        LOGIN_PASSWORD_HINT_DESC_3,
        LOGS_CLOSE_CAPT,
        LOGS_DELETE_CAPT,
        LOGS_DELETE_DESC,
        LOGS_DOWNLOAD_CAPT,
        LOGS_DOWNLOAD_DESC,
        LOGS_HEAD,
        LOGS_REMOTE_HEAD,
        LOGS_LIFETIME_INFO,
        LOGS_REMOTE_ADDRESS_DESC,
        LOGS_REMOTE_ADDRESS_HINT,
        LOGS_REMOTE_ADDRESS_INFO,
        LOGS_SHOW_CAPT,
        LOGS_SHOW_DESC,
        LOGS_TABLE_COL1_CAPT,
        LOGS_TABLE_COL2_CAPT,
        /// <summary>
        /// The 0 to 3 in these names do not match the members' integer values, which depend on
        /// position. A further level added here, rather than after the last member, renumbers every
        /// key below.
        /// </summary>
        LOGS_VERBOSITY_0_DESC,
        LOGS_VERBOSITY_1_DESC,
        LOGS_VERBOSITY_2_DESC,
        LOGS_VERBOSITY_3_DESC,
        LOGS_VERBOSITY_DESC,
        LOGS_VERBOSITY_INFO,
        LOG_PROMTAIL_BTN,
        LOG_PROMTAIL_VALID_UNTIL,
        LOG_PROMTAIL_BTN_DESCRIPTION,
        LOG_PROMTAIL_DIALOG_TITLE,
        LOG_PROMTAIL_DIALOG_DESC,
        LOG_PROMTAIL_MAGIC_STRING,
        LOG_PROMTAIL_MAGIC_STRING_HINT,
        LOG_PROMTAIL_ERROR_MAGIC_STRING_INVALID_FORMAT,
        LOG_PROMTAIL_ERROR_MAGIC_STRING_INSTALL_FAILED,
        LOWPAPER,
        LOWTONER,
        MARKERSUPPLYMISSING,

        MENU_CERTIFICATES,
        MENU_HELP,
        MENU_INFO,
        MENU_LANGUAGE_DESC,
        MENU_LOGOUT,
        MENU_NETWORK,
        MENU_PERSONALPRINTING,
        MENU_PRINTERS,
        MENU_SYSTEM,
        MENU_DALROTO,
        MSCHAPV2,
        NETWORK_CONFIG_CHANGED,
        NETWORK_CONFIG_CHANGED_EXPLICIT,
        NETWORK_CONFIG_CHANGED_POSSIBLE,
        NETWORK_DESC,
        NETWORK_HEAD,
        NETWORK_IDNT_COMMENTS_DESC,
        NETWORK_IDNT_COMMENTS_PLACEHOLDER,
        NETWORK_IDNT_HEAD,
        NETWORK_IDNT_HOSTNAME_DESC,
        NETWORK_IDNT_HOSTNAME_PLACEHOLDER,
        NETWORK_IDNT_LOCATION_DESC,
        NETWORK_IDNT_LOCATION_PLACEHOLDER,
        NETWORK_IDNT_MAC_DESC,
        NETWORK_IPV4_ADDRESS_DESC,
        NETWORK_IPV4_ADDRESS_PLACEHOLDER,
        NETWORK_IPV4_DHCP_IP_ONLY_DESC,
        NETWORK_IPV4_DHCP_OFF_DESC,
        NETWORK_IPV4_DHCP_ON_DESC,
        NETWORK_IPV4_GATEWAY_DESC,
        NETWORK_IPV4_GATEWAY_PLACEHOLDER,
        NETWORK_IPV4_HEAD,
        NETWORK_IPV4_NETMASK_DESC,
        NETWORK_IPV4_NETMASK_PLACEHOLDER,
        NETWORK_IPV4_WARNING_DESC,
        NETWORK_IPV6_ADDRESS,
        NETWORK_IPV6_GATEWAY,
        NETWORK_IPV6_HEAD,
        NETWORK_RSLV_HEAD,
        NETWORK_RSLV_IPV4_SRV1_DESC,
        NETWORK_RSLV_IPV4_SRV1_PLACEHOLDER,
        NETWORK_RSLV_IPV4_SRV2_DESC,
        NETWORK_RSLV_IPV4_SRV2_PLACEHOLDER,
        NETWORK_RSLV_IPV6_SRV1_DESC,
        NETWORK_RSLV_IPV6_SRV1_PLACEHOLDER,
        NETWORK_RSLV_IPV6_SRV2_DESC,
        NETWORK_RSLV_IPV6_SRV2_PLACEHOLDER,
        NETWORK_RSLV_SUFFIX_DESC,
        NETWORK_RSLV_SUFFIX_PLACEHOLDER,
        NEW,
        /// <summary>
        /// Despite the name, this is not the enum's default. default(TranslationKey) is 0, which is
        /// ADJECTIVE_EXPIRED.
        /// </summary>
        NONE,
        NOPAPER,
        NOTONER,
        NOUN_NO,
        NOUN_PASSWORD,
        NOUN_YES,
        /// <summary>
        /// This is an ordinary member with its own positional value, unrelated to the C# null
        /// literal. A TranslationKey variable that is never assigned holds 0, which is
        /// ADJECTIVE_EXPIRED, not this member.
        /// </summary>
        NULL,
        OFFLINE,
        OID_SYSTEMIPSOID,
        OID_HRDEVICEDESCR,
        OID_HRPRINTERDETECTEDERRORSTATE,
        OID_HRPRINTERSTATUS,
        OID_PRTGENERALPRINTERNAME,
        OID_SYSLOCATION,
        OTHER,
        OUTPUTFULL,
        OUTPUTNEARFULL,
        OUTPUTTRAYMISSING,
        OVERDUEPREVENTMAINT,
        PANEL_FOOTER_ACCEPT_DESC,
        PANEL_FOOTER_CANCEL_DESC,
        PANEL_FOOTER_DOWNLOAD_DESC,
        PAP,
        PEAPLABEL0,
        PEAPLABEL1,
        PEAPV0,
        PEAPV1,
        PERSONALPRINTING_DESC,
        PERSONALPRINTING_HEAD,
        PERSONALPRINTING_LOG_HEAD,
        PERSONALPRINTING_LOG_LAST_IDENTITY_DESC,
        PERSONALPRINTING_LOG_LAST_IDENTITY_INFO,
        PERSONALPRINTING_READER_HEAD,
        PERSONALPRINTING_SERVICE_CERT_PATH_BUILT_IN,
        PERSONALPRINTING_SERVICE_CERT_PATH_DESC,
        PERSONALPRINTING_SERVICE_CHECK_SERVER_DESC,
        PERSONALPRINTING_SERVICE_COMMENT_DESC,
        PERSONALPRINTING_SERVICE_COMMENT_PLACEHOLDER,
        PERSONALPRINTING_SERVICE_HEAD,
        /// <summary>
        /// The same applies to the 0 to 2 in these names. Converting between a mode number and one
        /// of these keys has to go through the name or an explicit mapping, not a cast.
        /// </summary>
        PERSONALPRINTING_SERVICE_JOBS_MODE_0_DESC,
        PERSONALPRINTING_SERVICE_JOBS_MODE_1_DESC,
        PERSONALPRINTING_SERVICE_JOBS_MODE_2_DESC,
        PERSONALPRINTING_SERVICE_JOBS_MODE_DESC,
        PERSONALPRINTING_SERVICE_PIN_DESC,
        PERSONALPRINTING_SERVICE_PIN_PLACEHOLDER,
        PERSONALPRINTING_SERVICE_PRINTER_ID_DESC,
        PERSONALPRINTING_SERVICE_PRINTER_ID_PLACEHOLDER,
        PERSONALPRINTING_SERVICE_URI_DESC,
        PERSONALPRINTING_SERVICE_URI_INFO,
        PERSONALPRINTING_SERVICE_URI_PLACEHOLDER,
        PERSONALPRINTING_SERVICE_VALIDATE_CERT_DESC,
        PERSONALPRINTING_SERVICE_VALIDATE_CERT_WARNING,
        PERSONAL_PRINTING_LAST_ID_UNAVAILABLE,
        PERSONAL_PRINTING_RESTART,
        /// <summary>
        /// The member name is the lookup key exactly as written. Changing its spelling here without
        /// doing the same wherever the name is used as text breaks that lookup.
        /// </summary>
        PERSONLA_PRINTING_READER_SELECTION_LABEL,
        PPSERVICE_INFO,
        PP_READER_SELECT_1,
        PP_READER_SELECT_2,
        PP_SERVER_CHECK_NO_VERSION,
        PP_SERVER_CHECK_OK,
        PP_USB,
        PRINTER_DESC,
        PRINTER_HEAD,
        PRINTER_ITEM_COL_DRV_NAME_PLACEHOLDER,
        PRINTER_ITEM_COL_ID_PLACEHOLDER,
        PRINTER_ITEM_COL_PRN_NAME_PLACEHOLDER,
        PRINTER_ITEM_COL_TARGET_COMPUTER_PLACEHOLDER,
        PRINTER_ITEM_COL_TARGET_QUEUE_PLACEHOLDER,
        PRINTER_ITEM_COL_TARGET_TCPPORT_PLACEHOLDER,

        PRINTER_ITEM_NOT_FOUND,

        PRINTER_LIST_COL_NO_DRV_FOUND,
        PRINTER_LIST_COL_ACTION_CAPT,
        PRINTER_LIST_COL_ACTION_DESC,
        PRINTER_LIST_COL_BACKEND_DESC,
        PRINTER_LIST_COL_DEFAULT_DESC,
        PRINTER_LIST_COL_DRV_NAME_DESC,
        PRINTER_LIST_COL_ID_DESC,
        PRINTER_LIST_COL_PRN_NAME_DESC,
        PRINTER_LIST_COL_STATUS,
        PRINTER_LIST_COL_TARGET_DESC,
        PRINTER_LIST_DELET_ALL,
        PRINTER_LIST_FOOT_ACTION_CAPT,
        PRINTER_LIST_FOOT_ACTION_DESC,
        PRINTER_LIST_FOOT_DESC,
        PRINTER_LIST_HEAD,
        PRINTER_ITEM_FENNOVIO_STATUS_SUCCESS,
        PRINTER_ITEM_FENNOVIO_STATUS_PENDING,
        PRINTER_ITEM_FENNOVIO_STATUS_FAILED,
        PRINTING,
        REFRESH,
        RESTARTING,

        RIGHT_ACCESS,
        RIGHT_READ,
        RIGHT_WRITE,

        SERVICEREQUESTED,
        SNMP_COMMUNITY_LENGTH_ERROR,
        SNMP_ERROR_CONFIG,
        SNMP_ERROR_GLOBAL_CONFIG_EMTPY_AUTH,
        SNMP_ERROR_GLOBAL_CONFIG_EMTPY_COMMUNITY,
        SNMP_ERROR_GLOBAL_CONFIG_EMTPY_USERNAME,
        SNMP_ERROR_GLOBAL_CONFIG_TITLE,
        SNMP_ERROR_USERNAME_INVALID_CHARACTERS,
        SNMP_ERROR_PASSWORD_INVALID_CHARACTERS,
        SNMP_MANAGER_DEFAULT_TITLE,
        SNMP_MANAGER_PROXY_HINT1,
        SNMP_MANAGER_PROXY_HINT2,
        SNMP_MONITORING,
        SNMP_PASSWORD_LENGTH_ERROR,
        /// <summary>
        /// Printer-specific settings, enabled with SNMPv3
        /// </summary>
        SNMP_PRINTER_SETTINGS,
        SNMP_PROXY,
        SNMP_PROXY_TITLE,
        SNMP_STATUS_INFORMATION,
        SNMP_V1,
        SNMP_V1_COMMUNITY,
        SNMP_V3,
        SNMP_V3_AUTH_PASS,
        SNMP_V3_AUTH_TYPE,
        SNMP_V3_AUTH_TYPE_MD5,
        SNMP_V3_AUTH_TYPE_SHA,
        SNMP_V3_PRIV_PASS,
        SNMP_V3_PRIV_TYPE,
        SNMP_V3_PRIV_TYPE_AES,
        SNMP_V3_PRIV_TYPE_DES,
        SNMP_V3_PRIV_TYPE_NONE,
        SNMP_V3_USERNAME,
        STATUS_DIALOG_CLOSE,
        STRATODESK_ERROR_MKEY,
        STRATODESK_ERROR_PING,
        STRATODESK_ERROR_SERVICE_TEST,
        STRATODESK_INFO_BOX,
        STRATO_ANNOUNCE_ONLY,
        STRATO_ANNOUNCE_ONLY_DESC,
        STRATO_CERT,
        STRATO_CERTIFICATE_PLACEHOLDER,
        STRATO_DESC,
        STRATO_ERROR_CHECK,
        STRATO_ERROR_INTERVALL,
        STRATO_HEAD,
        STRATO_HEADER_TITLE,
        STRATO_INTERVAL,
        STRATO_SERVER,
        STRATO_SERVER_CHECK,
        STRATO_SERVER_CHECK_DESC,
        STRATO_SERVER_CHECK_SUCCESS,
        STRATO_SERVER_PLACEHOLDER,
        // - SYSTEM
        SYSTEM_BACKUP_BACKUP_CAPT,
        SYSTEM_BACKUP_BACKUP_DESC,
        SYSTEM_BACKUP_CONFIRM_IMPORT_DESC,
        SYSTEM_BACKUP_CONFIRM_IMPORT_HEAD,
        SYSTEM_BACKUP_DESC,
        SYSTEM_BACKUP_HEAD,
        SYSTEM_BACKUP_RESTORE_CAPT,
        SYSTEM_BACKUP_RESTORE_DESC,
        SYSTEM_CONFIRM_ACCEPT,
        SYSTEM_CONFIRM_CANCEL,
        SYSTEM_CONFIRM_REBOOT_ACCEPT,
        SYSTEM_CONFIRM_RESET_ACCEPT,
        SYSTEM_CONFIRM_RESTORE_ACCEPT,
        SYSTEM_DESC,
        SYSTEM_HEAD,
        SYSTEM_REBOOT_CONFIRM_REBOOT_DESC,
        SYSTEM_REBOOT_CONFIRM_REBOOT_HEAD,
        SYSTEM_REBOOT_CONFIRM_RESET_DESC,
        SYSTEM_REBOOT_CONFIRM_RESET_HEAD,
        SYSTEM_REBOOT_HEAD,
        SYSTEM_REBOOT_REBOOT_CAPT,
        SYSTEM_REBOOT_REBOOT_DESC,
        SYSTEM_REBOOT_RESET_CAPT,
        SYSTEM_REBOOT_RESET_DESC,
        SYSTEM_RESTARTING,
        SYSTEM_SECURITY_CHANGE_PASSWORD_CAPT,
        SYSTEM_SECURITY_CHANGE_PASSWORD_DESC,
        SYSTEM_SECURITY_HEAD,
        SYSTEM_SECURITY_HIDE_HUB_DESC_1,
        SYSTEM_SECURITY_PASSWORD_CON_DESC,
        SYSTEM_SECURITY_PASSWORD_CON_PLACEHOLDER,
        SYSTEM_SECURITY_PASSWORD_NEW_DESC,
        SYSTEM_SECURITY_PASSWORD_NEW_PLACEHOLDER,
        SYSTEM_SECURITY_PASSWORD_OLD_DESC,
        SYSTEM_SECURITY_PASSWORD_OLD_PLACEHOLDER,
        SYSTEM_TIME_CURRENT_DESC,
        SYSTEM_TIME_EXPLICIT_CAPT,
        SYSTEM_TIME_EXPLICIT_DESC_1,
        SYSTEM_TIME_EXPLICIT_DESC_2,
        SYSTEM_TIME_HEAD,
        SYSTEM_TIME_SERVER_DESC,
        SYSTEM_TIME_SERVER_HINT,
        SYSTEM_TIME_SERVER_LIST_DESC,
        /// <summary>
        /// Used as title translation for 'Poll Intervals Ntp Server'
        /// </summary>
        SYSTEM_TIME_MINPOLL_DESC,
        /// <summary>
        /// Used as hint translation for 'Minimum Poll Intervals'
        /// </summary>
        SYSTEM_TIME_MINPOLL_HINT,
        /// <summary>
        /// Used as description translation for 'Maximum Poll Intervals'
        /// </summary>
        SYSTEM_TIME_MAXPOLL_DESC,
        /// <summary>
        /// Used as hint translation for 'Maximum Poll Intervals'
        /// </summary>
        SYSTEM_TIME_MAXPOLL_HINT,
        /// <summary>
        /// Used as hint translation for 'Recommended Poll Interval'
        /// </summary>
        SYSTEM_TIME_POLL_RECOMMENDED,
        SYSTEM_TIME_POLL_SECONDS,
        SYSTEM_TIME_POLL_MINUTES,
        SYSTEM_TIME_POLL_HOURS,
        SYSTEM_UPDATE_CONFIRM_UPDATE_DESC,
        SYSTEM_UPDATE_CONFIRM_UPDATE_HEAD,
        SYSTEM_UPDATE_DESC,
        SYSTEM_UPDATE_DOWNLOAD_CAPT,
        SYSTEM_UPDATE_DOWNLOAD_DESC,
        SYSTEM_UPDATE_DOWNLOAD_URL_DESC,
        SYSTEM_UPDATE_DOWNLOAD_URL_INFO,
        SYSTEM_UPDATE_DOWNLOAD_URL_PLACEHOLDER,
        SYSTEM_UPDATE_HEAD,
        SYSTEM_UPDATE_UPDATE_CAPT,
        SYSTEM_UPDATE_UPDATE_DESC,
        // - TAB
        TAB_PRINTER_DISCOVER,
        TAB_SNMP_AGENT,

        TAB_SNMP_DEFAULT, 

        DALROTO_CON_ADDRESS_DESC,
        DALROTO_CON_ADDRESS_PLACEHOLDER,
        DALROTO_CON_AUTH_KEY_DESC,
        DALROTO_CON_AUTH_KEY_PLACEHOLDER,
        DALROTO_CON_CLIENT_ID_DESC,
        DALROTO_CON_CLIENT_ID_PLACEHOLDER,
        DALROTO_CON_HEAD,
        DALROTO_CON_MODE_RADIO_1,
        DALROTO_CON_MODE_RADIO_2,
        DALROTO_CON_PORT_DESC,
        DALROTO_CON_PORT_PLACEHOLDER,
        DALROTO_CON_STATUS_DESC,
        DALROTO_CON_URL_DESC,
        DALROTO_CON_URL_PLACEHOLDER,
        DALROTO_DEF_BANDWIDTH_DESC,
        DALROTO_DEF_BANDWIDTH_PLACEHOLDER,
        DALROTO_DEF_HEAD,
        DALROTO_DEF_PORT_DESC,
        DALROTO_DEF_PORT_PLACEHOLDER,
        DALROTO_DEF_TIMEOUT_DESC,
        DALROTO_DEF_TIMEOUT_PLACEHOLDER,
        DALROTO_DEF_ADJUST_USERNAME_DESC,
        DALROTO_DEF_ADJUST_USERNAME_PLACEHOLDER,
        DALROTO_DESC,
        DALROTO_HEAD,
        UNKNOWN,
        UNSAVED_DIALOG_ACCEPT,
        UNSAVED_DIALOG_CANCEL,
        UNSAVED_DIALOG_DESC,
        UNSAVED_DIALOG_TITLE,
        VERSION_EZEEP_CLIENT,
        VERSION_FIRMWARE,
        VERSION_FRONTEND,
        VERSION_HEAD,
        VERSION_MISMATCH_PLEASE_RELOAD_APPLICATION,
        VERSION_PERSONALPRINTING,
        VERSION_STRATODESK_CLIENT,
        VERSION_TPUNIXCLIENT,
        WARMUP,
        /// <summary>
        /// From here on, members are appended out of the prefix order used above. Sorting them into
        /// their prefix groups would change the values of nearly every key after the first one
        /// moved.
        /// </summary>
        PRINTER_FENNOVIO_REGISTER,
        PRINTER_FENNOVIO_INFO,
        PRINTER_FENNOVIO_INFO_LINK,
        PRINTER_FENNOVIO_DETAIL,
        PRINTER_FENNOVIO_DETAIL_2,
        PRINTER_FENNOVIO_LOADING,
        NAVIGATION_UPGRADE_TITLE,
        NAVIGATION_UPGRADE_SUBTITLE,
        /// <summary>
        /// Members added late in the list receive the highest values. Any stored integer keys taken
        /// before such an addition stay valid only as long as nothing is inserted ahead of them.
        /// </summary>
        ERROR_UPDATE_AVAIBLE,
        PULLPRINTING_PASSWORD_DESC,
        /// <summary>
        /// The password that may be used to delete print jobs
        /// </summary>
        PULLPRINTING_PASSWORD_PLACEHOLDER,
        PULLPRINTING_JOBS_MODE_DESC,
        /// <summary>
        /// Check Server
        /// </summary>
        PULLPRINTING_CHECK_SERVER_DESC,
        PULLPRINTING_SERVICE_HEAD,
        /// <summary>
        /// Pull printing is enabled
        /// </summary>
        PULLPRINTING_SERVICE_HEAD_DESC,
        /// <summary>
        /// Optionally enforce a password for authentication
        /// </summary>
        PULLPRINTING_PASSWORD_HINT,
        /// <summary>
        /// Additional information before authorized printing devices
        /// </summary>
        PULLPRINTING_PRINTER_HINT,

        /// <summary>
        /// GATEWAY_TITLE and GATEWAY_DESC sit among late additions rather than with the other
        /// networking keys. Keeping them here preserves their current positional values.
        /// </summary>
        GATEWAY_TITLE,
        GATEWAY_DESC,
        /// <summary>
        /// Tab Translation for Proxy
        /// </summary>
        PROXY_TAB,
        NETWORK_PROXY_HEAD,
        NETWORK_PROXY_HOST,
        NETWORK_PROXY_HOST_PLACEHOLDER,
        NETWORK_PROXY_PORT,
        NETWORK_PROXY_PORT_PLACEHOLDER,
        NETWORK_PROXY_USER,
        NETWORK_PROXY_USER_PLACEHOLDER,
        NETWORK_PROXY_PASSWORD,
        NETWORK_PROXY_PASSWORD_PLACEHOLDER,
        PASSWORDSTRENGTH_WEAK,
        PASSWORDSTRENGTH_MEDIUM,
        PASSWORDSTRENGTH_STRONG,

        // ------ WLAN ------
        WLAN_DIALOG_HEADING_MANUAL,
        WLAN_DIALOG_HEADING_SELECT,
        WLAN_HEAD,
        WLAN_RADIO_CHECKBOX_TOOLTIP,
        WLAN_LIST_HEAD,
        WLAN_SSID_TH,
        WLAN_AP_CHECKBOX_LABEL,
        WLAN_AP_HINT_1,
        WLAN_AP_HINT_2,
        WLAN_MANUEL_BUTTON_DESC,
        WLAN_MANUEL_BUTTON,
        WLAN_SELECT_BUTTON_DESC,
        WLAN_SELECT_BUTTON,
        WLAN_BACK_BUTTON,
        WLAN_DISCONNECT_BUTTON,
        WLAN_FORGET_BUTTON,
        WLAN_SELECTED,
        WLAN_ERROR_NOT_CONNECTED_PRE,
        WLAN_ERROR_NOT_CONNECTED_SUF,
        SSID_DESC,
        SSID_PLACEHOLDER,
        PASSWORD_DESC,
        PASSWORD_PLACEHOLDER,
        WIFI_IS_HIDDEN_NETWORK,
        SIGNAL_DESC,
        /// <summary>
        /// Same as above. The identifier is matched by name, so it stays exactly as declared.
        /// </summary>
        FFREQENCY_DESC,
        CHANNEL_DESC,
        RATE_DESC,
        SECURITY_DESC,
        /// <summary>
        /// This ERROR_ key is declared in the WLAN group instead of the ERROR group. Prefix
        /// grouping is not enforced by anything, and relocating it would renumber the keys in
        /// between.
        /// </summary>
        ERROR_SSID_MAX_LENGTH,
        NETWORK_TH_DESC,
        WLAN_REFRESH_BUTTON,
        WLAN_ERROR_WRONG_PASSWORD,
        WLAN_ERROR_NETWORK_NOT_FOUND,
        CAPS_LOCK_ON,
        WLAN_UNSUPPORTED_802,
        OWE,
        HIDE_PASSWORD,
        /// <summary>
        /// Declaring a second member with the same name fails to compile. Two different names may
        /// still be added with the same text in a language resource, because the enum itself says
        /// nothing about the texts.
        /// </summary>
        SHOW_PASSWORD,
        ERROR_ADDITIONAL_USER_NAME_INVALID,
        /// <summary>
        /// DalroTo Settings per Printer
        /// </summary>
        DALROTO_PRINTER_ADVANCED_HEAD,
        /// <summary>
        /// Additional Printer Settings per Printer
        /// </summary>
        TAB_ADDITIONAL_PRINTER_SETTINGS,
        /// <summary>
        /// Override local username via SNMPv3
        /// </summary>
        DALROTO_DEF_ADJUST_USERNAME_INFO,
        /// <summary>
        /// Keys of the configuration service's errors.
        /// </summary>
        SaveErrorOutdated,
        STATE_FAILED,
        CertificateNotFound,
        ERROR_FirmwareUpdate,
        ERROR_THNU_CONFIG,
        NO_PP_CONTENT,
        SERVICE_ACTION_FAILED,
    }
}
