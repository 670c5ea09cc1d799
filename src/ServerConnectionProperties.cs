/*
 * Shows the public properties and fields of one ServerConnection in a two-column grid, lets the
 * user edit them and tries a connection with the result. Each value cell stores the member's
 * MemberInfo, not a value. CellFormatting swaps that MemberInfo for the member's current value on
 * every paint. CellBeginEdit saves the MemberInfo, and CellEndEdit parses the typed text, puts the
 * MemberInfo back into the cell and writes the parsed value to the connection. The Connect button
 * reconnects, ticks the Success box and repaints the grid so that values read from the connection
 * are shown again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Reflection;

using Microsoft.SqlServer.Management.Common;

namespace GenericConnection
{
    public partial class ServerConnectionProperties : Form
    {
        /// <summary>
        /// Beige background that marks value cells the user cannot edit.
        /// </summary>
        private class MyReadOnlyStyle : DataGridViewCellStyle
        {
            internal MyReadOnlyStyle()
            {
                this.BackColor = Color.Beige;
            }
        }

        private SqlConnectionInfo  serverConnectionInfo;

        /// <summary>
        /// One instance is shared by every read-only value cell.
        /// </summary>
        private MyReadOnlyStyle myReadOnlyStyle = new MyReadOnlyStyle();

        public ServerConnectionProperties()
        {
            InitializeComponent();

              // The grid reads and writes members of this object through reflection.
              serverConnection = new ServerConnection();

            ConnectionProperties.Columns.Add("ConnectionProperty", "Property");
            ConnectionProperties.Columns.Add("PropertyValue", "Value");

            ConnectionProperties.CellFormatting += new DataGridViewCellFormattingEventHandler(ConnectionProperties_CellFormatting);

            // The name column fits its contents and can never be edited, so only value cells can
            // start an edit.
            ConnectionProperties.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            ConnectionProperties.Columns[0].ReadOnly = true;
            ConnectionProperties.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill; 
            ConnectionProperties.CellEndEdit += new DataGridViewCellEventHandler(ConnectionProperties_CellEndEdit);
            ConnectionProperties.CellBeginEdit += new DataGridViewCellCancelEventHandler(ConnectionProperties_CellBeginEdit);


            // GetMembers returns public members only, so only public properties and fields get
            // rows.
            MemberInfo[] myMembers = typeof(ServerConnection).GetMembers();
            int newRow;
            for (int i = 0; i < myMembers.Length; ++i)
            {
              MemberInfo mi = myMembers[i];
              if (mi.MemberType == MemberTypes.Property || mi.MemberType == MemberTypes.Field)
              {
                // Fields keep this true, so every field row is read-only; a property is editable
                // only if it has a setter.
                bool readOnly = true;
                if (mi.MemberType == MemberTypes.Property)
                {
                  PropertyInfo prop = mi as PropertyInfo;
                  // Properties whose type is neither a value type nor string get no row.
                  readOnly = !prop.CanWrite;
                  // if it does not have a basic type, we may not be able to handle it... hard to say...
                  if (!prop.PropertyType.IsValueType)
                    if (prop.PropertyType != typeof(string))
                      continue;
                }
                if (mi.MemberType == MemberTypes.Field)
                {
                  FieldInfo field = mi as FieldInfo;
                  if (field.FieldType != typeof(string))
                    if (field.FieldType.IsValueType == false)        // if it has a basic type, we may be able to handle it... hard to say...
                      continue;
                }
                // The value cell holds the MemberInfo itself; CellFormatting turns it into the
                // live value for display.
                newRow = ConnectionProperties.Rows.Add(mi.Name, mi);
                if (readOnly)
                {
                  ConnectionProperties.Rows[newRow].Cells[1].ReadOnly = true;
                  ConnectionProperties.Rows[newRow].Cells[1].Style = myReadOnlyStyle;
                }

              }
            }
            // Gap between the button's bottom and the form's bottom, kept on resize. For a form
            // 480 high, with the button at 406 and 23 high: 480 - 429 = 51.
            makeConnectionBottomSpace = this.Height - (MakeConnection.Location.Y + MakeConnection.Height);
        }

        private ServerConnection serverConnection = null;
        private int makeConnectionBottomSpace = 0;

        private object currentMi = null;
        void ConnectionProperties_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
          // For a value cell this is the row's MemberInfo, which the edit is about to overwrite
          // with typed text.
          currentMi = ConnectionProperties.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
        }


        void ConnectionProperties_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
          if (e.ColumnIndex == 1) // value cell
          {
            string valueString = ConnectionProperties.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
            // Putting the MemberInfo back before parsing means a failed parse still leaves the
            // cell able to show the member's value.
            ConnectionProperties.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = currentMi;

            PropertyInfo mip = currentMi as PropertyInfo;
            FieldInfo mif = currentMi as FieldInfo;
            // valueType is null when the cell held neither a property nor a field.
            System.Type valueType = mip != null ? mip.PropertyType : (mif != null ? mif.FieldType : null);
            if (mip != null)
            {
              if (valueType.IsValueType) // it has a basic type... use the parser for that type
              {
                // A nullable property parses as its underlying type.
                Type parseType = Nullable.GetUnderlyingType(valueType) ?? valueType;
                MethodInfo parseMethod = parseType.GetMethod("Parse", new Type[] { typeof(string) });
                // Value types go through their static Parse(string). For an int property, typing
                // "42" gives Int32.Parse("42") = 42. The target argument is ignored for a static
                // method. An enum has no Parse(string) of its own, so it goes through Enum.Parse.
                object value;
                try
                {
                  value = parseType.IsEnum ? Enum.Parse(parseType, valueString) : parseMethod.Invoke(parseType, new Object[] { valueString });
                }
                catch
                {
                  // Text that does not parse leaves the setting as it was, and the cell shows it again.
                  return;
                }
                // Nullable.GetUnderlyingType returns null for non-nullable types, so the ?? keeps
                // plain value types as they are.
                mip.SetValue(serverConnection, value, null);
              }
              else
              {
                // String properties take the typed text unchanged.
                mip.SetValue(serverConnection, valueString, null);
              }
            }
            else
            {
              if (mif != null)
              {
                if (valueType.IsValueType)
                {
                  // Field values go through their type's Parse(string) with no enum or nullable
                  // handling.
                  MethodInfo parseMethod = valueType.GetMethod("Parse", new Type[] { typeof(string) });
                  mif.SetValue(serverConnection, parseMethod.Invoke(valueType, new Object[] { valueString }));
                }
                else
                {
                  mif.SetValue(serverConnection, valueString);
                }
              }

            }
          }
        }

        /// <summary>
        /// Runs on each paint, so the displayed values always follow the connection's current
        /// state.
        /// </summary>
        void ConnectionProperties_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
          if (e.ColumnIndex == 1)     // Value column
          {
            MemberInfo mi = e.Value as MemberInfo;
            if (mi != null)
            {
              PropertyInfo mip = mi as PropertyInfo;
              if (mip != null)
              {
                // A property whose getter throws makes this handler throw too.
                e.Value = mip.GetValue(serverConnection, null);
              }
              else
              {
                FieldInfo mif = mi as FieldInfo;
                if (mif != null)
                  e.Value = mif.GetValue(serverConnection);
              }
            }
          }
          else
          {
            // do not repeat member infos for member-info cell
            e.Value = ConnectionProperties.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
          }
        }

        /// <summary>
        /// Keeps the button row at a fixed distance from the bottom and stretches the grid to fill
        /// the space above it.
        /// </summary>
        private void ServerConnection_SizeChanged(object sender, EventArgs e)
        {
          // Font scaling inside InitializeComponent resizes the window before the constructor has
          // measured the gap; the controls keep their designed places until then.
          if (makeConnectionBottomSpace == 0)
            return;
         // The button moves so its bottom stays makeConnectionBottomSpace above the form's bottom
         // edge.
         MakeConnection.Location = new Point(MakeConnection.Location.X, this.Height - makeConnectionBottomSpace - MakeConnection.Height);
          ConnectSuccess.Location = new Point(ConnectSuccess.Location.X, MakeConnection.Location.Y);
          int horizontalSpace = ConnectionProperties.Location.X;
          // Width leaves the left margin on both sides. With Width 283 and X 13 this gives 283 -
          // 26 = 257. Height reaches down to the button's top.
          ConnectionProperties.Size = new System.Drawing.Size(this.Size.Width - 2 * horizontalSpace, MakeConnection.Location.Y - ConnectionProperties.Location.Y);
      }

        private void MakeConnection_Click(object sender, EventArgs e)
        {
          // Disconnecting first means each click starts a fresh attempt with the current settings.
          serverConnection.Disconnect();
          bool success = true;
          try{
            serverConnection.Connect();
            }
          catch {
            // Any exception counts as failure, and its message is discarded.
            success = false;
          }
          ConnectSuccess.Checked = success;
          // Refresh repaints the grid and runs CellFormatting again, so values the connection
          // changed become visible.
          ConnectionProperties.Refresh();
        }
    }
}
