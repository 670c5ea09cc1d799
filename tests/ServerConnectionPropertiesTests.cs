/*
 * Drives the ServerConnectionProperties window through its controls, found by name, and checks
 * four things: the grid lists the connection settings, typed edits reach the connection, the
 * connect button reports success only for an accepted login, and the layout follows resizing.
 * Helpers find a setting's Value cell by the text in its first column and edit it the way a user
 * would. The assembly attribute runs the tests one after another.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using GenericConnection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ServerConnectionPropertiesTests
{
    static T Find<T>(Form form, string name) where T : Control
    {
        // The search includes nested controls and takes the first match, so a missing name throws
        // instead of returning null.
        return (T)form.Controls.Find(name, true)[0];
    }

    static DataGridViewCell ValueCell(Form form, string property)
    {
        DataGridView grid = Find<DataGridView>(form, "ConnectionProperties");
        // Single throws unless exactly one row has this name in its first column; the second
        // column holds the value.
        return grid.Rows.Cast<DataGridViewRow>().Single(row => (string)row.Cells[0].Value == property).Cells[1];
    }

    // Types into the Value cell the way a user does: begin editing, replace the text, leave the cell.
    static void Type(Form form, string property, string text)
    {
        DataGridViewCell cell = ValueCell(form, property);
        // BeginEdit acts only on the current cell, so the cell is made current first; EndEdit then
        // commits the text as leaving the cell would.
        cell.DataGridView.CurrentCell = cell;
        cell.DataGridView.BeginEdit(true);
        cell.DataGridView.EditingControl.Text = text;
        cell.DataGridView.EndEdit();
    }

    static object Shown(Form form, string property)
    {
        // FormattedValue is the displayed text, so the tests compare strings such as "True" and
        // "15".
        return ValueCell(form, property).FormattedValue;
    }

    [Fact]
    public void StartListsTheSettingsWithTheirLiveValues()
    {
        using (Form form = new ServerConnectionProperties())
        {
            form.Show();
            Assert.Equal("(local)", Shown(form, "ServerInstance"));
            Assert.Equal("True", Shown(form, "LoginSecure"));
            Assert.Equal("", Shown(form, "Login"));
            Assert.Equal("", Shown(form, "Password"));
            Assert.Equal("15", Shown(form, "ConnectTimeout"));
            Assert.Equal("False", Shown(form, "IsOpen"));
            Assert.True(ValueCell(form, "IsOpen").ReadOnly);
            Assert.Equal("Beige", ValueCell(form, "IsOpen").Style.BackColor.Name);
            Assert.False(ValueCell(form, "Login").ReadOnly);
        }
    }

    [Fact]
    public void EditingAValueSetsItOnTheConnection()
    {
        using (Form form = new ServerConnectionProperties())
        {
            form.Show();
            Type(form, "ServerInstance", "127.0.0.1,1500");
            Type(form, "ConnectTimeout", "05");    // the grid shows the parsed live value
            Assert.Equal("127.0.0.1,1500", Shown(form, "ServerInstance"));
            Assert.Equal("5", Shown(form, "ConnectTimeout"));

            Type(form, "ConnectTimeout", "abc");    // a typo keeps the value it had
            Assert.Equal("5", Shown(form, "ConnectTimeout"));
        }
    }

    [Fact]
    public void ConnectTicksSuccessOnlyWhenTheServerAcceptsTheLogin()
    {
        // Port 0 lets the system pick a free port, which is read back on the next line.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // The thread is a background thread, so it cannot keep the test process alive, and it
        // expects the login sa with the password secret.
        new Thread(() => SqlServerStandIn.Program.Accept(listener, "sa", "secret")) { IsBackground = true }.Start();
        using (Form form = new ServerConnectionProperties())
        {
            form.Show();
            Button connect = Find<Button>(form, "MakeConnection");
            CheckBox success = Find<CheckBox>(form, "ConnectSuccess");
            Type(form, "ServerInstance", "127.0.0.1," + port);
            // Turning off integrated security makes Connect send the Login and Password values.
            Type(form, "LoginSecure", "False");
            Type(form, "Login", "sa");
            Type(form, "Password", "secret");
            // PerformClick runs the click handler before it returns, so the checks below see its
            // result.
            connect.PerformClick();
            Assert.True(success.Checked);
            Assert.Equal("True", Shown(form, "IsOpen"));

            Type(form, "Password", "wrong");
            connect.PerformClick();
            Assert.False(success.Checked);
            Assert.Equal("False", Shown(form, "IsOpen"));
        }
    }

    [Fact]
    public void ButtonAndGridFollowTheWindowsEdges()
    {
        using (Form form = new ServerConnectionProperties())
        {
            form.Show();
            Button connect = Find<Button>(form, "MakeConnection");
            CheckBox success = Find<CheckBox>(form, "ConnectSuccess");
            DataGridView grid = Find<DataGridView>(form, "ConnectionProperties");
            Assert.True(form.ClientRectangle.Contains(connect.Bounds));
            int buttonTop = connect.Top;

            // The button must move down by the full 100 pixels, the check box must stay level with
            // it, and the grid must end where the button begins.
            form.Height += 100;
            Assert.Equal(buttonTop + 100, connect.Top);
            Assert.Equal(connect.Top, success.Top);
            Assert.Equal(connect.Top, grid.Bottom);
            int gridWidth = grid.Width;

            // The grid must widen by the same 100 pixels, so it stretches with both side edges.
            form.Width += 100;
            Assert.Equal(gridWidth + 100, grid.Width);
        }
    }
}
