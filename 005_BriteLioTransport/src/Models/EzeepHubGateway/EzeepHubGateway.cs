namespace BriteLio.Transport.Models.EzeepHubGateway
{
  /// <summary>
  /// EzeepHubGateway general #2417
  /// </summary>
  public class EzeepHubGatewayBase : ModelBase
  {
    /// <summary />
    public bool Enabled { get; set; } = false;
  }

  /// <summary>
  /// EzeepHubGateway full #2417
  /// </summary>
  public class EzeepHubGatewayConfig : EzeepHubGatewayBase
  {
    /// <summary />
    public bool Quiet { get; set; } = false;

    /// <summary />
    public string Scope { get; set; }
  }
}
