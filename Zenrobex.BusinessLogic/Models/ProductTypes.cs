/*
 * Lists the element kinds, each with a fixed integer value.
 */
namespace Zenrobex.BusinessLogic.Models
{
    public enum ProductTypes
    {
        CornerInElement = 0,
        CornerOutElement = 1,
        HorizontalElement = 2,
        VerticalElement = 3,
        ConnectElement = 4
    }
}
