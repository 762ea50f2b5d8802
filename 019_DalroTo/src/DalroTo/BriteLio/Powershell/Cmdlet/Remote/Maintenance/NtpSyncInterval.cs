/*
 * Eleven interval levels numbered in sequence from 3, so Default is 6 and Minimal is 13.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Maintenance;

public enum NtpSyncInterval {
    VeryFrequent=3,
    Frequent, 
    ModerateHigh,
    Default,
    TwoMinutes,
    FourMinutes,
    EightMinutes,
    Standard,
    Low,
    VeryLow,
    Minimal
}
