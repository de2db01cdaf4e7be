/// <summary>
/// Map fight that adds nothing to the MapFight behaviour.
/// </summary>
public class MapNormal: MapFight {

}
