/*
 * Copies a book to USB storage or removes it, after answering the browser. The request completes
 * at once with the 204 set in the constructor. A 100 ms timer then fires once, stops itself and
 * does the USB work on a timer thread: POST copies the book, DELETE removes it, and other verbs
 * only create the manager.
 */
using Chromium.Event;
using MiraTec.USB;
using System;
using System.Timers;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookUSB : PubDistribResourceHandler
    {
        private DatabaseHelper dbHelper;
        private string bookId;
        private System.Timers.Timer timer;
        private string method;

        public WSBookUSB(DatabaseHelper db, string bId)
        {
            dbHelper = db;
            bookId = bId;
            responseStatusCode = 204;
            responseStatusText = "No Content";
            ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            e.SetReturnValue(true);
            e.Callback.Continue();
            // Captured for the timer callback, which runs after this handler has returned.
            method = e.Request.Method;
            timer = new System.Timers.Timer(100);
            timer.Elapsed += OnTimedEvent;
            timer.Start();
        }

        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Stopping first keeps the elapsed event from repeating, since System.Timers.Timer
            // fires every interval by default.
            timer.Stop();
            USBManager usb = new USBManager(dbHelper, bookId);
            if(method == "POST")
            {                
                usb.CopyToUSB();          
            }
            else if(method == "DELETE")
            {
                usb.DeleteUSB(bookId);
            }
        }

    }
}
