/// <summary>
/// The places a quest can lead to, each the city field type of its level.
/// </summary>
public enum POIType {
    Town = ChunkedCityScript.FIELD_APPARTMENTS,
    Factory = ChunkedCityScript.FIELD_SAFEHOUSE,
    Arena = ChunkedCityScript.FIELD_SUBWAY
}
