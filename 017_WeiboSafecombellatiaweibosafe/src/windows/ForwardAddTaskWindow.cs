/*
 * Fills a grid with the signed-in user's original posts so that one can be picked for a repost
 * task. When the window is shown, loadQuickly sends the profile-feed requests on the UI thread and
 * hands each returned HTML fragment to analStatus, which adds one row per post. Both methods call
 * Application.DoEvents often so the window keeps painting and taking clicks while they run.
 * Clicking the checkbox column keeps exactly one row ticked, and double-clicking the text column
 * opens that post in the browser.
 */
using System;
using System.Windows.Forms;
using WeiboSafe.com.bellatia.weibosafe.utils;
using System.Diagnostics;
using System.Threading;
using WeiboSafe.com.bellatia.weibosafe.service;
using LitJson;
using Winista.Text.HtmlParser;
using Winista.Text.HtmlParser.Filters;
using Winista.Text.HtmlParser.Util;
using Winista.Text.HtmlParser.Tags;
using Winista.Text.HtmlParser.Lex;

namespace WeiboSafe.com.bellatia.weibosafe.windows {
    /// <summary>
    /// 增加转发进程
    /// </summary>
    public partial class ForwardAddTaskWindow:Form {
        private ForwardMyTaskWindow forwardMyTaskWindow;
        /// <summary>
        /// 构造函数
        /// </summary>
        public ForwardAddTaskWindow(ForwardMyTaskWindow window) {
            forwardMyTaskWindow = window;
            InitializeComponent();
        }

        //微博展示窗口加载完毕事件
        private void ForwardAddTaskWindow_Shown(object sender, EventArgs e) {
            // Column 1 holds the tick box and column 2 the row number; column 0 is hidden in the
            // designer and column 3 fills the rest.
            dataGridView1.Columns[1].Width = 45;
            dataGridView1.Columns[2].Width = 50;
            // Lets the form finish painting before loadQuickly blocks the UI thread with network
            // calls.
            Application.DoEvents();
            loadQuickly();
        }

        //加载微博快
        private void loadQuickly() {
            // errMsg stays empty unless the catch runs, and that choice
            // decides the group box caption at the end.
            string errMsg = "";
            int weiboPage = 1;
            int tryTimesAll = 0;
            // tryTimes counts non-success replies across all requests, while tryTimesAll counts
            // exceptions.
            int tryTimes = 0;

            // Clearing first means a second load cannot leave duplicate rows.
            SysUtils.clearDataGridView(dataGridView1);
            // The loop starts at 1 and stops below 2, so the body runs once, for page 1.
            while(weiboPage < 2) {
                try {
                    string href = "http://weibo.com/p/100505" + SysUtils.uid + "/home?is_search=0&visible=0&is_tag=0&profile_ftype=1&page=3";
                    // href is passed as the second argument of every request below and comes from
                    // SysUtils.statusUrl.
                    href = SysUtils.statusUrl;
                    if(weiboPage != 1) {
                        string[] fs = href.Split(new char[] { '?' });
                        if(fs.Length > 0) {
                            // For later pages this keeps the part of statusUrl before '?' and puts
                            // a fresh query with the page number after it.
                            href = fs[0] + "?is_search=0&visible=0&is_tag=0&profile_ftype=1&page=" + weiboPage;
                        }
                    }
                    // The first request goes out with pre_page one below page and pagebar 0;
                    // end_id is a random number written directly before a shifted millisecond
                    // count, joined as text rather than added.
                    JsonData jo = JsonMapper.ToObject(
                        MyHttpClient.doHttpGet("http://weibo.com/p/aj/v6/mblog/mbloglist?ajwvr=6&domain=100505&rightmod=1&wvr=6&mod=personnumber" +
                            "&pre_page=" + (weiboPage - 1) + "&page=" + weiboPage + "&max_id=&end_id=" + SysUtils.getRandom(300, 399) + (SysUtils.getMilliseconds() + 1324955786165L) +
                            "&pagebar=0&filtered_min_id=&pl_name=Pl_Official_MyProfileFeed__21&id=100505" + SysUtils.uid + "&script_uri=/" + SysUtils.uid + "/profile&feed_type=0&domain_op=100505" +
                            "&__rnd=" + SysUtils.getMilliseconds() + "&is_ori=1", href, SysUtils.weiboCookie, false, 1));
                    // Any failure in the request or JSON parsing, or a reply without these keys,
                    // jumps to the catch. That skips the rest of the page's requests.
                    string code = jo["code"].ToString();
                    string msg = jo["msg"].ToString();
                    // Only the code string 100000 counts as success; any other code just adds to
                    // tryTimes.
                    if("100000".Equals(code)) {
                        string data = jo["data"].ToString();
                        // A data string of 100 characters or fewer is taken to mean no more posts,
                        // and break leaves the whole page loop, skipping the remaining requests.
                        if(data.Length > 100) {
                            analStatus(data);
                        } else {
                            break;
                        }
                    } else {
                        if(tryTimes++ > 8) {
                            break;
                        }
                    }
                    // Second request for the same page, with pre_page equal to page; it is handled
                    // exactly like the first.
                    jo = JsonMapper.ToObject(MyHttpClient.doHttpGet("http://weibo.com/p/aj/v6/mblog/mbloglist?ajwvr=6&domain=100505&rightmod=1&wvr=6&mod=personnumber" +
                            "&pre_page=" + weiboPage + "&page=" + weiboPage + "&max_id=&end_id=" + SysUtils.getRandom(300, 399) + (SysUtils.getMilliseconds() + 1324955786165L) +
                            "&pagebar=0&filtered_min_id=&pl_name=Pl_Official_MyProfileFeed__21&id=100505" + SysUtils.uid + "&script_uri=/" + SysUtils.uid + "/profile&feed_type=0&domain_op=100505" +
                            "&__rnd=" + SysUtils.getMilliseconds() + "&is_ori=1", href, SysUtils.weiboCookie, false, 1));
                    code = jo["code"].ToString();
                    msg = jo["msg"].ToString();
                    if("100000".Equals(code)) {
                        string data = jo["data"].ToString();
                        if(data.Length > 100) {
                            analStatus(data);
                        } else {
                            break;
                        }
                    } else {
                        if(tryTimes++ > 8) {
                            break;
                        }
                    }

                    sleepThread(1);
                    // Third request, the same as the second except pagebar is 1, sent after a
                    // short pause.
                    jo = JsonMapper.ToObject(MyHttpClient.doHttpGet("http://weibo.com/p/aj/v6/mblog/mbloglist?ajwvr=6&domain=100505&rightmod=1&wvr=6&mod=personnumber" +
                            "&pre_page=" + weiboPage + "&page=" + weiboPage + "&max_id=&end_id=" + SysUtils.getRandom(300, 399) + (SysUtils.getMilliseconds() + 1324955786165L) +
                            "&pagebar=1&filtered_min_id=&pl_name=Pl_Official_MyProfileFeed__21&id=100505" + SysUtils.uid + "&script_uri=/" + SysUtils.uid + "/profile&feed_type=0&domain_op=100505" +
                            "&__rnd=" + SysUtils.getMilliseconds() + "&is_ori=1", href, SysUtils.weiboCookie, false, 1));
                    code = jo["code"].ToString();
                    msg = jo["msg"].ToString();
                    if("100000".Equals(code)) {
                        string data = jo["data"].ToString();
                        if(data.Length > 100) {
                            analStatus(data);
                        } else {
                            break;
                        }
                    } else {
                        if(tryTimes++ > 8) {
                            break;
                        }
                    }
                    sleepThread(1);
                } catch(Exception e) {
                    // The exception text is always kept. The postfix increment means loading stops
                    // only once tryTimesAll was already above 2. Until then the loop moves to the
                    // next page.
                    errMsg = e.ToString();
                    if(tryTimesAll++ > 2) {
                        errMsg = e.ToString();
                        break;
                    }
                }
                weiboPage++;
            }

            // If errMsg was set, the caption shows the whole exception text. Otherwise it asks the
            // user to choose from the list.
            if(errMsg.Trim().Length != 0){
                groupBox1.Text = "载入微博发生异常,错误代码：" + errMsg;
            }else{
                groupBox1.Text = "请从下面的原创微博中选择";
            }
        }

       

        /// <summary>
        /// Parses one returned HTML fragment and adds a grid row for every div whose action-type is
        /// feed_list_item, using its mid attribute as the row id.
        /// </summary>
        private void analStatus(string html) {
            html = html.Replace(Environment.NewLine, "");
            Parser parser = new Parser(new Lexer(html));
            NodeFilter weiboFilter = new AndFilter(new TagNameFilter("div"), new HasAttributeFilter("action-type", "feed_list_item"));
            NodeList weiboNodes = parser.Parse(weiboFilter);
            if(weiboNodes.Count > 0) {
                for(int i = 0; i < weiboNodes.Count; i++) {
                    Application.DoEvents();
                    string id = ((Div)weiboNodes[i]).GetAttribute("mid");
                    string message = "";
                    // Each lookup builds a new Parser over this item's own HTML, so matches cannot
                    // come from neighbouring posts.
                    Parser weiboParser = new Parser(new Lexer(weiboNodes[i].ToHtml()));
                    NodeFilter msgFilter = new AndFilter(new TagNameFilter("div"), new HasAttributeFilter("class", "WB_from S_txt2"));
                    NodeList msgNodes = weiboParser.Parse(msgFilter);
                    for(int j = 0; j < msgNodes.Count; j++) {
                        Application.DoEvents();
                        // Only the first matching div is used; the break after it skips any
                        // others.
                        message = ((Div)msgNodes[j]).ToPlainTextString().Trim().Replace(Environment.NewLine, "");
                        break;
                    }
                    weiboParser = new Parser(new Lexer(weiboNodes[i].ToHtml()));
                    NodeFilter msg2Filter = new AndFilter(new TagNameFilter("div"), new HasAttributeFilter("node-type", "feed_list_content"));
                    NodeList msg2Nodes = weiboParser.Parse(msg2Filter);
                    for(int j = 0; j < msg2Nodes.Count; j++) {
                        Application.DoEvents();
                        Div msgObj = (Div)msg2Nodes[j];
                        // The post body follows the header text after six spaces.
                        message = message + "      " + msgObj.ToPlainTextString().Replace(Environment.NewLine, "").Trim();
                        break;
                    }
                    string forward = "";
                    weiboParser = new Parser(new Lexer(weiboNodes[i].ToHtml()));
                    NodeFilter forwardFilter = new AndFilter(new TagNameFilter("div"), new HasAttributeFilter("node-type", "feed_list_reason"));
                    NodeList forwardNodes = weiboParser.Parse(forwardFilter);
                    for(int j = 0; j < forwardNodes.Count; j++) {
                        Application.DoEvents();
                        forward = ((Winista.Text.HtmlParser.Tags.Div)forwardNodes[j]).ToPlainTextString().Replace("\r", "").Replace("\n", "").Trim();
                        break;
                    }
                    // A single space is always appended here, so the emptiness test below must
                    // trim.
                    message = message + " " + forward;
                    // The forwarded-content div is read only when no feed_list_reason text was
                    // found.
                    if(forward == null || forward.Trim().Length == 0) {
                        Application.DoEvents();
                        weiboParser = new Parser(new Lexer(weiboNodes[i].ToHtml()));
                        NodeFilter msg3Filter = new AndFilter(new TagNameFilter("div"), new HasAttributeFilter("node-type", "feed_list_forwardContent"));
                        NodeList msg3Nodes = weiboParser.Parse(msg3Filter);
                        for(int j = 0; j < msg3Nodes.Count; j++) {
                            Application.DoEvents();
                            Div msgObj = (Div)msg3Nodes[j];
                            message = message + " " + msgObj.ToPlainTextString().Trim().Replace(Environment.NewLine, "");
                            break;
                        }
                    }
                    // Items that yield only whitespace get no row.
                    if(message.Trim().Length != 0) {
                        int rowIndex = dataGridView1.Rows.Add();
                        dataGridView1.Rows[rowIndex].Cells[0].Value = id;
                        dataGridView1.Rows[rowIndex].Cells[1].Value = false;
                        // RowCount is read after Rows.Add, so it gives a 1-based number: the first
                        // row added shows 1. Users cannot add rows, so the count matches the rows
                        // shown.
                        dataGridView1.Rows[rowIndex].Cells[2].Value = dataGridView1.RowCount;
                        dataGridView1.Rows[rowIndex].Cells[3].Value = message;
                        Application.DoEvents();
                    }
                }
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Waits for second × SysUtils.secondCount sleeps of 10 ms each, pumping messages between
        /// them so the window stays responsive.
        /// </summary>
        private void sleepThread(int second) {
            for(int i = 0; i < second * SysUtils.secondCount; i++) {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        //窗体加载
        private void ForwardAddTaskWindow_Load(object sender, EventArgs e) {
            // Runs in Load, before any rows are added in Shown.
            dataGridView1.SetDoubleBuffered(true);
        }

        //双击微博时在浏览器打开
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
            // Only the text column reacts; RowIndex -1 is the header row.
            if(e.ColumnIndex == 3 && e.RowIndex != -1) {
                string id = dataGridView1.Rows[e.RowIndex].Cells[0].Value.ToString();
                // The post link combines the user id with the hidden row id after
                // WeiboHelper.Id2Mid converts it.
                string url = "http://www.weibo.com/" + SysUtils.uid + "/" + WeiboHelper.Id2Mid(id);
                try {
                    // Process.Start hands the URL to the system's default handler; any failure
                    // shows a message instead of throwing.
                    Process.Start(url);
                } catch {
                    SysUtils.showMessage("调用外部浏览器失败.");
                }
            }
        }

        //勾选
        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e) {
            // The grid and this column are read-only, so ticks change only here. Every row is
            // cleared and then the clicked row is ticked, leaving at most one chosen post.
            if(e.ColumnIndex == 1 && e.RowIndex != -1) {
                for(int i = dataGridView1.Rows.Count - 1; i >= 0; i--) {
                    ((DataGridViewCheckBoxCell)dataGridView1.Rows[i].Cells[1]).Value = false;
                }
                ((DataGridViewCheckBoxCell)dataGridView1.Rows[e.RowIndex].Cells[1]).Value = true;
            }
        }

        //确认选择: hands the ticked post to the owner window, then closes like 返回
        private void choose_Click(object sender, EventArgs e) {
            foreach(DataGridViewRow row in dataGridView1.Rows) {
                if(true.Equals(row.Cells[1].Value)) {
                    if(forwardMyTaskWindow != null) {
                        forwardMyTaskWindow.SetChosenStatus(row.Cells[0].Value.ToString(), row.Cells[3].Value.ToString());
                    }
                    this.Dispose();
                    return;
                }
            }
            SysUtils.showMessage("请从下面的原创微博中选择");
        }

        private void homeBtn_Click(object sender, EventArgs e) {
            // Disposing closes the window and releases its controls.
            this.Dispose();
        }
    }
}
