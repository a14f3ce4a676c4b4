/*
 * Holds one operator's client preferences as public fields rather than properties: login, password
 * memory, shortcuts, proxy, and alert and tip behaviour for new chats, timed-out waits and desktop
 * and mobile windows. The constructor gives every field its default and then calls
 * SQLiteDB.CreateTable for this type.
 */
using SybeTec.Code.Tools;


namespace SybeTec.Code.Models
{
    public class SettingItem
    {
        public long OperatorID;
        public string OperatorName;
        public int LoginStatus;//最后登录状态 1-上线 2-忙碌 3-隐身 4-离开
        public bool RemeberPassword;//记住密码，默认0
        public string Password;//记住密码的密码
        public bool CloseDotExit;//关掉按钮，默认1
        public int SendShortCut;//发送快捷键，默认0
        public string FriendlyObjects;
        public int RoboAssisted;//机器人辅助 0-关闭 1-开启
        public string HistoryColumns;
        public int AutoRun;//开机起动,默认0
        public int AutoLogin;//登录软件自动上线,默认0
        public int MainTopMost;//客户端置顶
        public int FastReplyQuoteWay;//客户端引用快捷恢复的方式 0-引用 1-不引用
        public string ShowMainShortCut;//呼出主窗口快捷键
        public string ScreenShortCut;//截图快捷键
        public int AutoUpdate;//自动更新
        public int UseProxy;//使用代理(0不使用，默认；1socket代理；2http代理)
        public string ProxyAddress;//代理服务器地址(ip地址或域名)
        public int ProxyPort;//代理服务器端口
        public string ProxyUsername;//代理服务器用户名
        public string ProxyPassword;//代理服务器用户密码
        public string ProxyDomain;//代理服务器域名    

        public int NewChatRemind;//新建会话消息闪烁提醒
        public int NewChatTip;//新建会话消息气泡提醒
        public int NewChatSound;//新建会话消息声音提示
        public string NewChatSoundFile;//新建会话消息提示声音
        public int NewChatPop;//新建会话弹出聊天窗口

        public int NewWaitRemind;//等待超时消息闪烁提醒
        public int NewWaitTip;//等待超时消息气泡提示
        public int NewWaitSound;//等待超时消息声音提示
        public int NewWaitPop;//等待超时消息弹出窗口
        public string NewWaitSoundFile;//等待超时消息提示声音

        public int DisplayDesktopFloatTip;//桌面浮动的CCC提示逻辑
        public int DisplayDesktopInviteTip;//桌面邀请窗口的CCC提示逻辑
        public int DisplayDesktopStanderdTip;//桌面标准聊天窗口中的CCC提示逻辑
        public int DisplayDesktopMiniTip;//桌面精简窗口中的CCC提示逻辑

        public int DisplayMobileFloatTip;//移动设备浮动窗口的CCC提示逻辑
        public int DisplayMobileInviteTip;//移动设备邀请窗口的CCC提示逻辑
        public int DisplayMobileStanderdTip;//移动设备标准聊天窗口的CCC提示逻辑
        public int DisplayMobileMiniTip;//移动设备精简聊天窗口的CCC提示逻辑
        public SettingItem()
        {
            OperatorID = 0;
            OperatorName = string.Empty;
            // LoginStatus starts at 0, which is none of the statuses 1 to 4 listed on the field.
            LoginStatus = 0;
            RemeberPassword = false;
            Password = string.Empty;
            // The field comment's default of 1 maps to true here, just as RemeberPassword's
            // default of 0 maps to false.
            CloseDotExit = true;
            SendShortCut = 0;
            FriendlyObjects = string.Empty;
            RoboAssisted = 0;
            HistoryColumns = string.Empty;
            AutoRun = 0;
            AutoLogin = 0;
            MainTopMost = 0;
            FastReplyQuoteWay = 0;
            ShowMainShortCut = string.Empty;
            ScreenShortCut = string.Empty;
            // AutoUpdate is the only switch in this general block that starts at 1. AutoRun,
            // AutoLogin, MainTopMost and the other integer flags above start at 0.
            AutoUpdate = 1;
            // With UseProxy at 0, the proxy is off, so the empty address, port 0 and empty
            // credentials below go unused until a proxy type of 1 or 2 is chosen.
            UseProxy = 0;
            ProxyAddress = string.Empty;
            ProxyPort = 0;
            ProxyUsername = string.Empty;
            ProxyPassword = string.Empty;
            ProxyDomain = string.Empty;
            
            // All four new-chat alerts (flash, bubble, sound, pop-up) start on. The sound file
            // stays empty until one is chosen.
            NewChatRemind = 1;
            NewChatTip = 1;
            NewChatSound = 1;
            NewChatSoundFile = string.Empty;
            NewChatPop = 1;
           
            // Timed-out waits get the same all-on defaults as new chats, with an empty sound file.
            NewWaitRemind = 1;
            NewWaitTip = 1;
            NewWaitSound = 1;
            NewWaitPop = 1;
            NewWaitSoundFile = string.Empty;

            // All eight CCC tip settings, four desktop and four mobile, start at 1.
            DisplayDesktopFloatTip = 1;
            DisplayDesktopInviteTip = 1;
            DisplayDesktopStanderdTip = 1;
            DisplayDesktopMiniTip = 1;

            DisplayMobileFloatTip = 1;
            DisplayMobileInviteTip = 1;
            DisplayMobileStanderdTip = 1;
            DisplayMobileMiniTip = 1;

            // Runs as the last step, after every field already holds its default.
            SQLiteDB.CreateTable<SettingItem>();
        }
    }  
}
