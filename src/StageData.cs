/*
 * Holds the values a user interface shows for a stage with axes named X, Y, Z and R, plus a
 * firmware version string, and pairs a port name with a display name. Each public property of
 * StageData wraps one private field, and every setter raises PropertyChanged through Notify only
 * when the new value differs from the stored one, so bound views refresh only on a real change.
 * Positions are kept as ready-formatted text and flags as booleans. No parsing or unit handling
 * happens here, so the caller must supply text in the shape it wants shown.
 */
using System.ComponentModel;

namespace MesoScopeUI
{
   /// <summary>
   /// Pairs the name used to open a port with a name for display; both setters are private, so the
   /// values can only be set through the constructor.
   /// </summary>
   public class ComPort
   {
      public string PortName { get; private set; }
      public string FriendlyName { get; private set; }

      /// <summary>
      /// Stores both strings exactly as given, with no check, so null or empty names are kept as
      /// they are.
      /// </summary>
      public ComPort(string portName, string friendlyName)
      {
         this.PortName = portName;
         this.FriendlyName = friendlyName;
      }
   }

   /// <summary>
   /// Every property setter has the same shape: compare, store, then call Notify with the
   /// property's own name. The order matters because a listener reading the property inside its
   /// handler must see the new value.
   /// </summary>
   public class StageData : INotifyPropertyChanged
   {
      //stage position
      private string _firmware_version = "Firmware x.xx";

      /// <summary>
      /// The encoder position starts as a bare number. The mark positions start with the unit suffix
      /// of their axis, µm for X, Y and Z and ° for R, so the two kinds of value are formatted
      /// differently.
      /// </summary>
      private string _x_quad_pos = "0.000";
      /// <summary>
      /// The mark positions of X, Y and Z start with the µm suffix. A setter does not add or check
      /// a suffix, so it is up to the caller to keep it.
      /// </summary>
      private string _x_mark_1_pos = "0.0µm";
      private string _x_mark_2_pos = "0.0µm";

      /// <summary>
      /// The limit and moving flags start false, so no limit or motion is shown until a caller sets
      /// them.
      /// </summary>
      private bool _x_cw_limit = false;
      private bool _x_ccw_limit = false;
      private bool _x_cw_moving = false;
      private bool _x_ccw_moving = false;
      /// <summary>
      /// The border value is plain text and starts as "Red" for every axis, so any name the
      /// consumer can interpret may be stored.
      /// </summary>
      private string _x_border = "Red";

      private string _y_quad_pos = "0.000";
      private string _y_mark_1_pos = "0.0µm";
      private string _y_mark_2_pos = "0.0µm";

      private bool _y_cw_limit = false;
      private bool _y_ccw_limit = false;
      private bool _y_cw_moving = false;
      private bool _y_ccw_moving = false;
      private string _y_border = "Red";

      private string _z_quad_pos = "0.000";
      private string _z_mark_1_pos = "0.0µm";
      private string _z_mark_2_pos = "0.0µm";

      private bool _z_cw_limit = false;
      private bool _z_ccw_limit = false;
      private bool _z_cw_moving = false;
      private bool _z_ccw_moving = false;
      private string _z_border = "Red";

      private string _r_quad_pos = "0.000";
      /// <summary>
      /// R is the only axis whose mark defaults use the degree sign rather than µm.
      /// </summary>
      private string _r_mark_1_pos = "0.0°";
      private string _r_mark_2_pos = "0.0°";

      private bool _r_cw_limit = false;
      private bool _r_ccw_limit = false;
      private bool _r_cw_moving = false;
      private bool _r_ccw_moving = false;
      private string _r_border = "Red";


      /// <summary>
      /// The event stays null until something subscribes, which is why Notify tests it before
      /// raising.
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Raises PropertyChanged with the given name only when at least one handler is attached. The
      /// name is a string literal at each call, so renaming a property also needs its Notify
      /// argument changed, or bindings on the new name will not refresh.
      /// </summary>
      protected void Notify(string propertyName)
      {
         if (this.PropertyChanged != null)
         {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
         }
      }

      //FIRMWARE
      public string firmware_version
      {
         get { return this._firmware_version; }
         set
         {
            // The string != operator compares contents, so assigning text equal to the current
            // value raises nothing. For example, setting "Firmware x.xx" on a new instance leaves
            // listeners silent.
            if (value != this._firmware_version)
            {
               this._firmware_version = value;
               Notify("firmware_version");
            }
         }
      }
      
      //X
      public string x_quad_pos
      {
         get { return this._x_quad_pos; }
         set
         {
            // Any string is accepted, including null. A first null assignment notifies because
            // "0.000" differs from null, and a second null assignment does not.
            if ( value != this._x_quad_pos)
            {
               this._x_quad_pos = value;
               Notify("x_quad_pos");
            }
         }
      }

      public string x_mark_1_pos
      {
         get { return this._x_mark_1_pos; }
         set
         {
            // Writing the same mark text twice in a row notifies only once, so repeated polling
            // with an unchanged reading causes no redraws.
            if (value != this._x_mark_1_pos)
            {
               this._x_mark_1_pos = value;
               Notify("x_mark_1_pos");
            }
         }
      }

      public string x_mark_2_pos
      {
         get { return this._x_mark_2_pos; }
         set
         {
            if (value != this._x_mark_2_pos)
            {
               this._x_mark_2_pos = value;
               Notify("x_mark_2_pos");
            }
         }
      }

      public bool x_cw_limit
      {
         get { return this._x_cw_limit; }
         set
         {
            // For flags, setting true twice raises one notification, and setting false first on a
            // new instance raises none because the default is already false.
            if (value != this._x_cw_limit)
            {
               this._x_cw_limit = value;
               Notify("x_cw_limit");
            }
         }
      }

      public bool x_ccw_limit
      {
         get { return this._x_ccw_limit; }
         set
         {
            if (value != this._x_ccw_limit)
            {
               this._x_ccw_limit = value;
               Notify("x_ccw_limit");
            }
         }
      }

      public bool x_cw_moving
      {
         get { return this._x_cw_moving; }
         set
         {
            // The cw and ccw moving flags are independent fields, and nothing here stops both from
            // being true at once.
            if (value != this._x_cw_moving)
            {
               this._x_cw_moving = value;
               Notify("x_cw_moving");
            }
         }
      }

      public bool x_ccw_moving
      {
         get { return this._x_ccw_moving; }
         set
         {
            if (value != this._x_ccw_moving)
            {
               this._x_ccw_moving = value;
               Notify("x_ccw_moving");
            }
         }
      }

      public string x_border
      {
         get { return this._x_border; }
         set
         {
            // Changing the border from "Red" to any other text, even differing only in letter
            // case, counts as a change because the comparison is case-sensitive.
            if (value != this._x_border)
            {
               this._x_border = value;
               Notify("x_border");
            }
         }
      }

      //Y
      public string y_quad_pos
      {
         get { return this._y_quad_pos; }
         set
         {
            // The Y members repeat the X pattern field for field, so a change to one axis's
            // behavior has to be made in each axis block separately.
            if (value != this._y_quad_pos)
            {
               this._y_quad_pos = value;
               Notify("y_quad_pos");
            }
         }
      }

      public string y_mark_1_pos
      {
         get { return this._y_mark_1_pos; }
         set
         {
            if (value != this._y_mark_1_pos)
            {
               this._y_mark_1_pos = value;
               Notify("y_mark_1_pos");
            }
         }
      }

      public string y_mark_2_pos
      {
         get { return this._y_mark_2_pos; }
         set
         {
            if (value != this._y_mark_2_pos)
            {
               this._y_mark_2_pos = value;
               Notify("y_mark_2_pos");
            }
         }
      }

      public bool y_cw_limit
      {
         get { return this._y_cw_limit; }
         set
         {
            // Like the other limit setters, this one only stores and notifies and does not affect
            // the moving flags.
            if (value != this._y_cw_limit)
            {
               this._y_cw_limit = value;
               Notify("y_cw_limit");
            }
         }
      }

      public bool y_ccw_limit
      {
         get { return this._y_ccw_limit; }
         set
         {
            if (value != this._y_ccw_limit)
            {
               this._y_ccw_limit = value;
               Notify("y_ccw_limit");
            }
         }
      }

      public bool y_cw_moving
      {
         get { return this._y_cw_moving; }
         set
         {
            if (value != this._y_cw_moving)
            {
               this._y_cw_moving = value;
               Notify("y_cw_moving");
            }
         }
      }

      public bool y_ccw_moving
      {
         get { return this._y_ccw_moving; }
         set
         {
            if (value != this._y_ccw_moving)
            {
               this._y_ccw_moving = value;
               Notify("y_ccw_moving");
            }
         }
      }

      public string y_border
      {
         get { return this._y_border; }
         set
         {
            if (value != this._y_border)
            {
               this._y_border = value;
               Notify("y_border");
            }
         }
      }

      //Z
      public string z_quad_pos
      {
         get { return this._z_quad_pos; }
         set
         {
            // Z position text is stored unvalidated, the same as the other axes, so a malformed
            // reading is shown as given.
            if (value != this._z_quad_pos)
            {
               this._z_quad_pos = value;
               Notify("z_quad_pos");
            }
         }
      }

      public string z_mark_1_pos
      {
         get { return this._z_mark_1_pos; }
         set
         {
            if (value != this._z_mark_1_pos)
            {
               this._z_mark_1_pos = value;
               Notify("z_mark_1_pos");
            }
         }
      }

      public string z_mark_2_pos
      {
         get { return this._z_mark_2_pos; }
         set
         {
            if (value != this._z_mark_2_pos)
            {
               this._z_mark_2_pos = value;
               Notify("z_mark_2_pos");
            }
         }
      }

      public bool z_cw_limit
      {
         get { return this._z_cw_limit; }
         set
         {
            // The notified name must match this property's name exactly, since listeners compare
            // it against the names they are bound to.
            if (value != this._z_cw_limit)
            {
               this._z_cw_limit = value;
               Notify("z_cw_limit");
            }
         }
      }

      public bool z_ccw_limit
      {
         get { return this._z_ccw_limit; }
         set
         {
            if (value != this._z_ccw_limit)
            {
               this._z_ccw_limit = value;
               Notify("z_ccw_limit");
            }
         }
      }

      public bool z_cw_moving
      {
         get { return this._z_cw_moving; }
         set
         {
            if (value != this._z_cw_moving)
            {
               this._z_cw_moving = value;
               Notify("z_cw_moving");
            }
         }
      }

      public bool z_ccw_moving
      {
         get { return this._z_ccw_moving; }
         set
         {
            if (value != this._z_ccw_moving)
            {
               this._z_ccw_moving = value;
               Notify("z_ccw_moving");
            }
         }
      }

      public string z_border
      {
         get { return this._z_border; }
         set
         {
            if (value != this._z_border)
            {
               this._z_border = value;
               Notify("z_border");
            }
         }
      }

      //R
      public string r_quad_pos
      {
         get { return this._r_quad_pos; }
         set
         {
            // The R encoder default "0.000" has no degree sign, unlike the R mark defaults, so the
            // two kinds of R value may be formatted differently.
            if (value != this._r_quad_pos)
            {
               this._r_quad_pos = value;
               Notify("r_quad_pos");
            }
         }
      }

      public string r_mark_1_pos
      {
         get { return this._r_mark_1_pos; }
         set
         {
            if (value != this._r_mark_1_pos)
            {
               this._r_mark_1_pos = value;
               Notify("r_mark_1_pos");
            }
         }
      }

      public string r_mark_2_pos
      {
         get { return this._r_mark_2_pos; }
         set
         {
            if (value != this._r_mark_2_pos)
            {
               // Changing the R second mark notifies only "r_mark_2_pos", so listeners on the
               // first mark are not refreshed.
               this._r_mark_2_pos = value;
               Notify("r_mark_2_pos");
            }
         }
      }

      public bool r_cw_limit
      {
         get { return this._r_cw_limit; }
         set
         {
            if (value != this._r_cw_limit)
            {
               this._r_cw_limit = value;
               Notify("r_cw_limit");
            }
         }
      }

      public bool r_ccw_limit
      {
         get { return this._r_ccw_limit; }
         set
         {
            // R limit flags work like the other axes: stored as given, with one notification per
            // actual change.
            if (value != this._r_ccw_limit)
            {
               this._r_ccw_limit = value;
               Notify("r_ccw_limit");
            }
         }
      }

      public bool r_cw_moving
      {
         get { return this._r_cw_moving; }
         set
         {
            if (value != this._r_cw_moving)
            {
               this._r_cw_moving = value;
               Notify("r_cw_moving");
            }
         }
      }

      public bool r_ccw_moving
      {
         get { return this._r_ccw_moving; }
         set
         {
            if (value != this._r_ccw_moving)
            {
               this._r_ccw_moving = value;
               Notify("r_ccw_moving");
            }
         }
      }

      public string r_border
      {
         get { return this._r_border; }
         set
         {
            // The last border setter follows the same compare, store and notify order as every
            // other property in the class.
            if (value != this._r_border)
            {
               this._r_border = value;
               Notify("r_border");
            }
         }
      }  

   }
}
