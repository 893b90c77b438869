/*
 * A WPF validation rule that checks that a text input is a number within a range. The limits come
 * from AppConstants by RuleName, and the Min and Max properties override them when set. NaN marks
 * an unset limit: that side is not checked, and the error text reads "more than" or "less than"
 * accordingly. Parse or lookup failures, and values that are not strings, give an "Illegal
 * characters" result with the exception message.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using Zenrobex.BusinessLogic;

namespace Zenrobex.UI.ViewModels
{
    public class MinMaxRangeValidationRule : ValidationRule
    {
        /// <summary>
        /// NaN means no override, so the limit from AppConstants for the rule name applies.
        /// </summary>
        public double mMin;
        public double mMax;
        public string mRuleName;

        public double Min
        {
            get
            {
                return mMin;
            }

            set
            {
                mMin = value;
            }
        }

        public double Max
        {
            get
            {
                return mMax;
            }
            set
            {
                mMax = value;
            }
        }

        public string RuleName
        {
            get
            {
                return mRuleName;
            }

            set
            {
                mRuleName = value;
            }
        }

        public MinMaxRangeValidationRule()
        {
            mMin = Double.NaN;
            mMax = Double.NaN;
            mRuleName = null;
        }

        public override ValidationResult Validate(object value,
            CultureInfo cultureInfo)
        {
            double val = Double.NaN;
            double min = Double.NaN;
            double max = Double.NaN;

            try
            {
                // The rule name supplies the default limits; an explicit Min or Max set in XAML
                // takes precedence.
                AppConstants.GetMinMaxByRuleName(out min, out max, mRuleName);
                if (!Double.IsNaN(mMin))
                {
                    min = mMin;
                }
                if (!Double.IsNaN(mMax))
                {
                    max = mMax;
                }
                // An empty string is not parsed, so val stays NaN. Comparisons with NaN are false,
                // so an empty box passes the range check. A null or non-string value throws here
                // and is caught below.
                if (((string)value).Length > 0)
                {
                    // Uses the current culture's number format, not the cultureInfo argument.
                    val = Double.Parse((String)value);
                }
            }
            catch (Exception e)
            
            {
                return new ValidationResult(false, "Illegal characters or " + e.Message);
            }

            // For example, with min 10 and max 100, "5" fails with "Please enter the value in the
            // range: 10 - 100", while "50" passes.
            if ((!Double.IsNaN(min) && (val < min)) || (!Double.IsNaN(max) && (val > max)))
            {
                String msg = "Please enter the value ";
                if(!Double.IsNaN(min) && !Double.IsNaN(max))
                {
                    msg = msg + "in the range: " + min + " - " + max;
                }
                else if(!Double.IsNaN(min) && Double.IsNaN(max))
                {
                    msg = msg + "more than " + min;
                }
                else if(Double.IsNaN(min) && !Double.IsNaN(max))
                {
                    msg = msg + "less than " + max;
                }
                return new ValidationResult(false, msg);
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
