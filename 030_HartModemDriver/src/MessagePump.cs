/*
 * Hosts a hidden Windows Forms window whose message loop receives the driver's WmHart notification
 * and forwards it to a callback. When WndProc sees that message, it logs it and invokes the action
 * given to the constructor. Every message, including that one, is still passed to the base
 * handler. The form starts minimized, stays off the taskbar and hides itself whenever it is
 * activated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Velledex.CCS.Common.Logging.Interfaces;

public class MessagePump : Form
{
    private readonly Action _hartMessageReceivedAction;
    private readonly ILogger _logger;
    private IContainer components;


    //Overridden method from Form to listen for WmHart messages.
    protected override void WndProc(ref Message m)
    {
        switch (m.Msg)
        {
            case HartDriverInterop.WmHart:
                _logger.Log(new LogEntry("Received WmHart message", new List<string> { "HartModem" },
                    TraceEventType.Information));
                // The callback runs on the thread pumping this form's messages, so slow work here
                // delays all window message handling.
                _hartMessageReceivedAction.Invoke();
                break;
        }

        base.WndProc(ref m);
    }

    public MessagePump(Action hartMessageReceivedAction, ILogger logger)
    {
        _hartMessageReceivedAction = hartMessageReceivedAction;
        _logger = logger;
        InitializeComponent();
    }

    private void MessagePump_Activated(object sender, EventArgs e)
    {
        ((Control)sender).Visible = false;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        SuspendLayout();
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(284, 262);
        Name = "MessagePump";
        ShowIcon = false;
        ShowInTaskbar = false;
        Text = "MessagePump";
        WindowState = FormWindowState.Minimized;
        Activated += MessagePump_Activated;
        ResumeLayout(false);
    }
}
