using System;
using System.Collections.Generic;
using System.Linq;

using Zenrobex.BusinessLogic.Models;
using Welvidor.ACADUtils;

namespace Zenrobex.BusinessLogic
{
    /// <summary>
    /// Lets the user pick drawing objects and turns their stored XData back into element objects.
    /// </summary>
    public class ElementsSelector
    {
        /// <summary>
        /// Select Autocad entity with prompt that has Xdata {0}/{1}, uses ApplicationSelializer.DeSerialize to
        /// create object from Xdata. Returns object corresponding the Serialized data nv
        /// </summary>
        /// <param name="prompt">Selector prompt</param>
        /// <returns>List<ZenrobexElement></returns>
        /// <exception >
        ///        <throw>System.ArgumentException</throw> <description>on argument errors</description> 
        ///        <throw>System.Exception</throw> <description>on data option errors.</description> 
        /// </exception>
        public static List<ZenrobexElement> SelectZenrobexElements(string prompt, ref SelectorRetVal retVal, bool bSingleOnly)
        {
            SelectObjectsRetVal objSelectRetVal = SelectObjectsRetVal.OK;
            List<ZenrobexElement> retList = new List<ZenrobexElement>();
            AcadHandlesList handles = ACADUtils.SelectObjects(AppConstants.ApplicationName + " " + prompt, ref objSelectRetVal, bSingleOnly);
            // Assumes SelectorRetVal and SelectObjectsRetVal have matching numeric values; the
            // cast copies the value and does not convert by name.
            retVal = (SelectorRetVal)objSelectRetVal;
            if (retVal == SelectorRetVal.OK)
            {
                foreach (String handle in handles.GetHandlesList())
                {
                    string data = XDataUtils.GetXData(handle, AppConstants.XDataApplicationName, AppConstants.XDataVariableName);
                    // Objects that carry no data under the Zenrobex XData name are skipped
                    // silently, so the list can be shorter than the selection.
                    if (data.Length > 0)
                    {
                        // A malformed data string throws here and discards every element already
                        // collected.
                        ZenrobexElement elem = ApplicationSelializer.DeSerialize(data);
                        // The handle is copied onto the element so later code can find the drawing
                        // object it came from.
                        elem.ACADHandle = handle;
                        retList.Add(elem);
                    }
                }
            }
            return retList;
        }
        /// <summary>
        /// Select a  single Autocad entity with prompt that has Xdata {0}/{1}, uses ApplicationSelializer.DeSerialize to
        /// create object from Xdata. Returns object corresponding the Serialized data nv
        /// </summary>
        /// <param name="prompt">Selector prompt</param>
        /// <returns>List<ZenrobexElement></returns>
        /// <exception >
        ///        <throw>System.ArgumentException</throw> <description>on argument errors</description> 
        ///        <throw>System.Exception</throw> <description>on data option errors.</description> 
        /// </exception>
        public static ZenrobexElement SelectZenrobexElement(string prompt, ref SelectorRetVal retVal)
        {
            List<ZenrobexElement> list = SelectZenrobexElements(prompt, ref retVal, true);
            // Returns null both when the selection is cancelled and when the picked object has no
            // element data; check retVal to tell the two apart.
            if (list.Count > 0) return list[0];
            return null;
        }
    }
}
