/*
 * A generic envelope: a head with an integer code, a message and body-type text, plus a body of
 * any type T.
 */
namespace _3DMeetingBar.Services.Entities.Common
{

    public class RestRequest<T>
    {

        public RestRequestHead Head { get; set; }

        public T Body { get; set; }
    }

    public class RestRequestHead
    {

        public int Code { get; set; }

        public string Msg { get; set; }

        public string BodyType { get; set; }
    }
}
