/*
 * Writes an action's outcome as a JSON response. When Error is set, only the error is serialized.
 * Otherwise the body carries Model together with the control operations queued in ControlHandler
 * during the request. Null properties are left out of the JSON in both cases.
 */
using PelnoDex.Web.MVC.Controls;
using System;
using System.Web;
using System.Web.Mvc;

namespace PelnoDex.Web.MVC.Extensions
{
    public class VeltatecResult : ActionResult
    {
        public object Model { get; set; }
        public object Error { get; set; }

        public VeltatecResult()
        {
        }

        public override void ExecuteResult(ControllerContext context)
        {
            var response = context.HttpContext;
            response.Response.ContentType = "application/json";

            string serializer = null;

            // An error takes precedence, so Model and any queued operations are not written.
            if (this.Error != null)
            {
                //Retorna somente o erro na resposta
                serializer = Newtonsoft.Json.JsonConvert.SerializeObject(this.Error, new Newtonsoft.Json.JsonSerializerSettings
                {
                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                });
            }
            else
            {
                serializer = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    //Adiciona o model na resposta
                    Model = this.Model,
                    
                    //Adiciona a lista de Operations na resposta
                    Operations = ControlHandler.GetOperations()
                }, new Newtonsoft.Json.JsonSerializerSettings
                {
                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                });
            }

            response.Response.Write(serializer);
        }

        public static VeltatecResult Exception(System.Exception ex)
        {
            // The error is nested under an Error property. Detail holds the full exception text
            // only when an HTTP context exists and custom errors are disabled.
            return new VeltatecResult
            {
                Error = new
                {
                    Error = new
                    {
                        Message = ex.Message,
                        Detail = HttpContext.Current != null && !HttpContext.Current.IsCustomErrorEnabled ? ex.ToString() : null
                    }
                }
            };
        }
    }
}
