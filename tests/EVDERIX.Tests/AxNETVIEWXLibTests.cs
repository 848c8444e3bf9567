/*
 * Checks that an AxNetViewXEventMulticaster built over an AxNetViewX passes each of the fourteen
 * _DNetViewXEvents calls to the matching control event, with the control as sender and every
 * argument intact. Each handler appends one string naming its event and arguments to a shared
 * list. A single ordered comparison at the end then catches a missing, duplicated, misrouted or
 * reordered event, or a changed argument.
 */
using System.Collections.Generic;
using AxNETVIEWXLib;
using Xunit;

namespace EVDERIX.Tests
{
    public class AxNETVIEWXLibTests
    {
        [Fact]
        public void ComEventsReachTheControlsHandlersWithTheirArguments()
        {
            using (var control = new AxNetViewX())
            {
                var seen = new List<string>();
                // Assert.Same fails unless the sender is this exact control instance. Every
                // handler goes through this action, so that check runs once per event.
                System.Action<object, string> add = (sender, text) => { Assert.Same(control, sender); seen.Add(text); };
                control.OnUserChange += (s, e) => add(s, "UserChange " + e.usernum);
                control.OnTalkStatus += (s, e) => add(s, "TalkStatus " + e.status);
                control.OnStringMsg += (s, e) => add(s, "StringMsg");
                control.OnAlarm += (s, e) => add(s, "Alarm " + e.type + " " + e.channel);
                control.OnClickSel += (s, e) => add(s, "ClickSel " + e.url + " " + e.channel);
                control.OnSearchRet += (s, e) => add(s, "SearchRet " + e.url + " " + e.date + " " + e.time + " " + e.length + " " + e.filename);
                control.OnExOutPutStatus += (s, e) => add(s, "ExOutPutStatus " + e.status);
                control.OnTempNotify += (s, e) => add(s, "TempNotify " + e.temp);
                control.OnHumNotify += (s, e) => add(s, "HumNotify " + e.hum);
                control.OnServerRecordStatus += (s, e) => add(s, "ServerRecordStatus " + e.status);
                control.OnJPEGEvent += (s, e) => add(s, "JPEGEvent " + e.status);
                control.OnLinkStatus += (s, e) => add(s, "LinkStatus " + e.status);
                control.OnRecordFileNotify += (s, e) => add(s, "RecordFileNotify " + e.channel + " " + e.filetime + " " + e.filename + " " + e.filesize);
                control.OnClientRecordStatus += (s, e) => add(s, "ClientRecordStatus " + e.status);

                // The sink is typed as the interface so the calls reach the multicaster the way
                // the COM event source would, through _DNetViewXEvents only.
                NETVIEWXLib._DNetViewXEvents sink = new AxNetViewXEventMulticaster(control);
                sink.UserChange(3);
                sink.TalkStatus(1);
                sink.StringMsg();
                sink.Alarm(2, 5);
                sink.ClickSel("rtsp://cam/1", 4);
                sink.SearchRet("rtsp://cam/2", "2026-12-13", "17:05:00", 120, "rec.avi");
                sink.ExOutPutStatus(7);
                sink.TempNotify("21.5");
                sink.HumNotify("63");
                sink.ServerRecordStatus(true);
                sink.JPEGEvent(false);
                sink.LinkStatus(0);
                sink.RecordFileNotify(6, "20261213170500", "ch6.avi", 4096);
                sink.ClientRecordStatus(true);

                // Booleans become True and False through string concatenation, and the temperature
                // and humidity stay exactly as passed because they are strings. The list is
                // compared in order, so each sink call must raise its event before it returns.
                Assert.Equal(new[] { "UserChange 3", "TalkStatus 1", "StringMsg", "Alarm 2 5", "ClickSel rtsp://cam/1 4",
                    "SearchRet rtsp://cam/2 2026-12-13 17:05:00 120 rec.avi", "ExOutPutStatus 7", "TempNotify 21.5", "HumNotify 63",
                    "ServerRecordStatus True", "JPEGEvent False", "LinkStatus 0", "RecordFileNotify 6 20261213170500 ch6.avi 4096",
                    "ClientRecordStatus True" }, seen);
            }
        }
    }
}
