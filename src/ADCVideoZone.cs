/// <summary>
/// Pairs a zone id string with its video zone type, both set by the constructor.
/// </summary>
public class ADCVideoZone
{
	public ADCVideoZoneType zoneType;
	
	public string zoneId = string.Empty;
	
	public ADCVideoZone(string newZoneId, ADCVideoZoneType newVideoZoneType)
	{
		this.zoneId = newZoneId;
		this.zoneType = newVideoZoneType;
	}
}
