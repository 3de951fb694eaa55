// Stand-in for Ext.NET 1.x: the option enums the project sets.
namespace Ext.Net
{
    /// <summary>
    /// Ext.NET's Icon enum has many more members; only these exist here.
    /// </summary>
    public enum Icon { None, Error, Exclamation, OK, Accept, Add, ApplicationEdit, ApplicationSideListOk, Calculator, Cancel, Clock, Delete, Information, Tick, TelephoneAuthentication, WorldAdd, BulletEdit }

    public enum Alignment { Left, Center, Right, Stretch }

    public enum ThreeStateBool { Undefined, True, False }

    public enum HideMode { Display, Visibility, Offsets }

    public enum LoadMode { Merge, Frame, IFrame }

    public enum InputType { Text, Password, Number }

    public enum TabPosition { Top, Bottom }

    public enum TriggerClickMode { Trigger }

    public enum AnchorPoint { BottomLeft, Right }

    public enum ShadowMode { None, Sides }

    public enum ToolType { Gear, Refresh }

    public enum Region { Center, North, South, East, West }

    public enum TriggerIcon { Search }

    public enum SortDirection { Default, ASC, DESC }

    public enum KeyCode { Enter = 13, DELETE = 46 }

    public enum LabelAlign { Left, Top, Right }
}
