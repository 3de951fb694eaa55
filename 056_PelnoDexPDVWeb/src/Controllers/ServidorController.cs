/*
 * Answers a status GET with the server's current local time, formatted by FormatDateTimeZone,
 * after calling ValidateResquest.
 */
using System;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Web.Data;
using PelnoDex.Web.MVC.Controllers;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/servidor")]
    public class ServidorController : BaseApiController
    {
        public ServidorController(
            IDbContext dbContext)
        {
            DbContext = dbContext;
        }

        [Route("status")]
        [HttpGet]
        public IHttpActionResult Status()
        {
            try
            {
                // ValidateResquest receives only the context here, because this controller holds
                // no repository.
                ValidateResquest(DbContext);

                return Ok(((DateTime?)DateTime.Now).FormatDateTimeZone());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }
    }
}
