/*
 * Line spacing unit; Default is zero, the value when unset.
 */
namespace Gandalf
{
    public enum LineSpaceUnit
    { 
        Default,
        Points,
        Lines 
    }    
}
