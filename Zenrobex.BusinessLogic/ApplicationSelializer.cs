/*
 * Turns an element into one line of text, a marker that names its ProductType followed by the JSON
 * body from JSonSerializer, and turns that text back into the matching concrete class. DeSerialize
 * reads only the first line and cuts out the type name between the two markers.
 */
using System;
using System.IO;
using System.Text;

using Welvidor.Utils;
using Welvidor.ACADUtils;
using Zenrobex.BusinessLogic.Models;

namespace Zenrobex.BusinessLogic
{
    public class ApplicationSelializer
    {
        static string object_type_before = "{\"ObjectType\":\"";
        static string object_type_after = "\"},";
        public static string Serialize<T>(T obj) where T : ZenrobexElement
        {
            StringBuilder sb = new StringBuilder();

            //    "ObjectType":"HorizontalElement"
            sb.Append(object_type_before);
            sb.Append(obj.ProductType.ToString());
            sb.Append(object_type_after);

            sb.Append(JSonSerializer.Serialize<T>(obj));
            return sb.ToString();
        }

        public static ZenrobexElement DeSerialize(string Datastring)
        {
            TextReader tr = new StringReader(Datastring);
            string TypeLine = tr.ReadLine();
            // For `{"ObjectType":"VerticalElement"},{...}`, fromIndex falls just after the opening
            // marker and toIndex at `"},`, so TypeString is "VerticalElement" and jsonString
            // starts at the following "{". Text that lacks the closing marker makes Substring
            // throw.
            int fromIndex = TypeLine.IndexOf(object_type_before) + object_type_before.Length;
            int toIndex = TypeLine.IndexOf(object_type_after);
            string TypeString = TypeLine.Substring(fromIndex, toIndex - fromIndex);
            string jsonString = TypeLine.Substring(toIndex + object_type_after.Length);
            // Both the CornerIn and CornerOut product types deserialize into the same
            // CornerElement class.
            if (TypeString == ProductTypes.CornerInElement.ToString())
            {
                return JSonSerializer.Deserialize<CornerElement>(jsonString);
            }
            else if (TypeString == ProductTypes.CornerOutElement.ToString())
            {
                return JSonSerializer.Deserialize<CornerElement>(jsonString);
            }
            else if (TypeString == ProductTypes.HorizontalElement.ToString())
            {
                return JSonSerializer.Deserialize<HorizontalElement>(jsonString);
            }
            else if (TypeString == ProductTypes.VerticalElement.ToString())
            {
                return JSonSerializer.Deserialize<VerticalElement>(jsonString);
            }
            // Any type name not matched above is rejected with a plain System.Exception that
            // carries the parsed name.
            throw new Exception("Cannot deserialize object " + TypeString);
        }


    }
}
