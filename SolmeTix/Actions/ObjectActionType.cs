/*
 * Kinds of object action, numbered 0 to 11: property get and set, item add and remove, then four
 * CallAction and four CallFunc variants.
 */
namespace SolmeTix.Actions
{
    enum ObjectActionType
    {
        GetProperty = 0,
        SetProperty = 1,
        AddItem = 2,
        RemoveItem = 3,
        CallAction = 4,
        CallAction1 = 5,
        CallAction2 = 6,
        CallAction3 = 7,
        CallFunc = 8,
        CallFunc1 = 9,
        CallFunc2 = 10,
        CallFunc3 = 11,
    }
}
