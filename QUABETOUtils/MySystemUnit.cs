/*
 * Reports whether a file exists whose name is an integer, built from a server folder, the number
 * and an extension.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using File = System.IO.File;

namespace QUABETO.Utils
{
    public class MySystemUnit
    {
        public bool FileExists(int DegFileName, string DegServerPath, string DegFileFormat)
        {
            bool answer;
            string FilePath;
            //$ Belirtilen isimde dosya var mı ?
            FilePath = DegServerPath + Conversions.ToString(DegFileName) + DegFileFormat;
            // The parts are joined with no separator before trimming, so DegServerPath must end in
            // one: "/data/", 42 and ".pdf" test "/data/42.pdf".
            if (File.Exists(Strings.Trim(FilePath)))
            {
                answer = true;
            }
            else
            {
                answer = false;
            }
            return answer;
        }
    }
}
