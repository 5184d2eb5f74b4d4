// A place as the location packet sends it.
public class Location
{
    public string city;
    public string state;
    public string country;
}
