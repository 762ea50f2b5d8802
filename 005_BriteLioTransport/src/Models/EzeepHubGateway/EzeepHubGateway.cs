namespace BriteLio.Transport.Models.EzeepHubGateway
{
  /// <summary>
  /// EzeepHubGateway general
  /// </summary>
  public class EzeepHubGatewayBase : ModelBase
  {
    /// <summary />
    public bool Enabled { get; set; } = false;
  }

  /// <summary>
  /// EzeepHubGateway full
  /// </summary>
  public class EzeepHubGatewayConfig : EzeepHubGatewayBase
  {
    /// <summary />
    public bool Quiet { get; set; } = false;

    /// <summary />
    public string Scope { get; set; }
  }
}
