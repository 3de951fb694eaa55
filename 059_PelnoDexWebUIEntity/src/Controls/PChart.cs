/*
 * Builds, at construction, a script tag that loads Google's jsapi visualization module, with the
 * chart type's enum member name as the package.
 */
using System;
using System.Text;
using PelnoDex.Web.UI.Entity.Enums;

namespace PelnoDex.Web.UI.Entity.Controls
{
    public class PChart
    {
        private StringBuilder Script;

        public PChart(GoogleChartTypeEnum googleType)
        {
            string type = googleType.ToString();

            Script = new StringBuilder();

            Script.Append("<script type=\"text/javascript\" src=\"https://www.google.com/jsapi?autoload={'modules':[{'name':'visualization','version':'1','packages':['" + type + "']}]}\"></script>");
            Script.Append("");
        }


        public void SetData(Array array)
        {

        }

        public void Draw()
        {
        }

    }

}
