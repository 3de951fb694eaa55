/*
 * Action result that serializes an object with Json.NET when constructed and writes the text as
 * application/json when executed. Changes made to the object after construction therefore do not
 * appear in the response.
 */
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;

namespace PelnoDex.Web.MVC.Controllers
{
    public class JsonStringResult : ActionResult
    {
        private string stringAsJson;
        public JsonStringResult(object result)
        {
            string serialize = JsonConvert.SerializeObject(result);
            this.stringAsJson = serialize;
        }

        public override void ExecuteResult(ControllerContext context)
        {
            HttpContextBase base2 = context.HttpContext;
            base2.Response.ContentType = "application/json";
            base2.Response.Write(this.stringAsJson);
        }
    }

}
