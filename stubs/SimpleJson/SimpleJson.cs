// Stand-in for the SimpleJson library: SerializeObject is handed on to Newtonsoft.Json.
namespace SimpleJson
{
    public static class SimpleJson
    {
        public static string SerializeObject(object json)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(json);
        }
    }
}
