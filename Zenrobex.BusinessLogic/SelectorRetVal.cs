/*
 * Three result codes with fixed values: OK, Cancelled and Error.
 */
namespace Zenrobex.BusinessLogic
{
    public enum SelectorRetVal
    {
        OK = 0,
        Cancelled = 1,
        Error = 2
    }
}
