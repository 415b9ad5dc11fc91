/*
 * Turns numeric reply codes from the server into display text, and holds two enums that name those
 * codes. GetErrorMessage passes the head's Code to the switch in ErrorMessage, and falls back to
 * the head's own Msg when the switch has no case for it. Only code 200004 does more than return
 * text: it calls SessionExpired. SessionExpired moves itself onto the WPF dispatcher if needed,
 * then closes every window except the login window and MainWindow and brings the app back to
 * login. The switch keeps its own numbers and texts and reads neither enum.
 */
using _3DMeetingBar.Services.Entities.Common;
using System.ComponentModel;

namespace _3DMeetingBar.DBHelper
{
    /// <summary>
    /// A static holder with no fields. The only effect of its calls beyond the returned string is
    /// what SessionExpired does to the open windows.
    /// </summary>
    internal static class Common_Return_ErrorHelper
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        public enum ReturnError_CN
        {
            #region
            /// <summary>
            /// Only this member has a Description attribute, so reading Description from any other
            /// member of this enum finds none.
            /// </summary>
            [Description("操作成功")]
            操作成功 = 200,

            /// <summary>
            /// Codes are grouped by their leading digits, such as the 1000xx block for generic add,
            /// change and delete failures. 200 and 500 sit outside that scheme and match the HTTP
            /// status numbers for success and server error.
            /// </summary>
            操作失败 = 100000,
            新增失败 = 100001,
            修改失败 = 100002,
            删除失败 = 100003,
            未知错误 = 110001,
            服务器内部错误 = 500,


            系统标识错误 = 120001,
            系统标识不存在 = 120002,
            授权信息有误 = 120003,


            请输入正确的手机号 = 130001,
            /// <summary>
            /// 8001 has four digits and stands apart from the six-digit block around it; its place
            /// in the list does not follow its value.
            /// </summary>
            请求出现错误 = 8001,


            参数不能为空 = 140001,
            参数格式错误 = 140002,
            时间戳不合法 = 140003,
            类型转换错误 = 140004,
            提交数据异常 = 140005,
            请求方法错误 = 140006,
            JSON格式错误 = 140007,
            需要application或json请求 = 140008,
            参数的取值不是有效的值 = 140009,
            没有任何有效数据 = 140010,
            请及时更新APP = 140011,


            短信已发送_请勿重复操作 = 150001,
            验证码已过期_请重新获取验证码 = 150002,
            验证码错误 = 150003,
            不允许发送短信 = 150004,
            发送短信异常 = 150005,
            不支持该种类型的业务发送短信 = 150006,
            激活次数超出了最大安全次数_请24小时后重试 = 150007,
            激活码无效_请使用有效的激活码 = 150008,
            暂不支持赠送公司会议室功能 = 150009,
            /// <summary>
            /// These four values have seven digits, 1500011 to 1500014, so numerically they lie far
            /// above the 1500xx block they are listed with. ReturnError_US has no members with
            /// these values.
            /// </summary>
            手机号已经其他账号绑定 = 1500011,
            该手机号已注册_请使用账号在手机端登录后_在设置页面绑定微信 = 1500012,
            手机号尚未注册_请重新输入 = 1500013,
            手机号尚未绑定微信_请重新输入 = 1500014,


            第三方授权失败 = 160001,
            第三方回调失败 = 160002,
            签名认证错误 = 160003,
            生成签名发生异常 = 160004,
            无法连接VR服务器 = 160005,


            附件上传异常 = 170001,
            文件太大了 = 170002,


            生成token异常 = 200001,
            缺少授权信息 = 200002,
            授权信息失效 = 200003,
            授权信息验证失败_请重新登录 = 200004,

            扫码登录等待扫描 = 200005,
            扫码登录读取成功 = 200006,
            扫码登录授权成功 = 200007,
            拒绝扫码登录 = 200008,
            二维码已失效 = 200009,
            /// <summary>
            /// The values 20000901 to 20000906 add two digits to 200009 instead of going on at
            /// 200010, so sorting by value places them well after every six-digit code.
            /// </summary>
            二维码过期_请刷新页面重新登录 = 20000901,

            请先在移动端登录  = 20000902,
            您已经在web端登录_请要不重复登录 = 20000903,
            还未登录 = 20000904,
            二维码未知错误 = 20000905,
            生成二维码发生异常 = 20000906,


            /// <summary>
            /// 2000010 has seven digits, so its value is not the step between 200009 and 200011
            /// that its position suggests.
            /// </summary>
            请初始化密码 = 2000010,
            账号多方登录 = 200011,
            账号不存在 = 200012,
            该手机号已注册 = 200013,
            账号未登陆 = 200014,
            账号已登陆 = 200015,
            登录失败 = 200016,

            账号密码不匹配_请重新输入 = 200017,
            该账号已被禁止登录_请联系客服人员解禁 = 200018,
            手机号码已被其他账号绑定 = 200019,
            微信账号已被其他账号绑定 = 200020,

            只允许修改一次 = 200021,

            您的文档空间未激活 = 200022,
            您的文档空间已激活 = 200023,
            您的文档空间已满_请及时清理或开通VIP_享受更多空间 = 200024,
            您已经是Vip了 = 200025,
            账号信息有误_请联系客服 = 200026,
            旧密码错误 = 200027,
            密码为6至20位数字和字母组合 = 200028,
            该手机号或许未设置密码_请点击重置密码或使用其他方式登录 = 200029,
            头像必须为图片 = 200030,


            用户被禁用 = 210001,
            请使用微信重新授权 = 210002,
            已绑定微信 = 210003,
            有其它微信绑定 = 210004,
            用户未绑定微信 = 210005,
            绑定微信异常 = 210006,


            该群组不存在 = 220001,
            该群组已存在 = 220002,
            /// <summary>
            /// This member has the same value, 220002, as 该群组已存在. Two enum names with one value are
            /// the same value: comparing them gives true, and converting 220002 to text yields only
            /// one of the two names.
            /// </summary>
            退出群组失败 = 220002,
            解散群组失败 = 220003,
            不是管理员 = 220004,


            该联系人已在群组 = 230001,
            该联系人不是群组成员 = 230002,


            您没有此权限 = 240001,
            转让超管权限失败 = 240002,


            该公司群组不存在 = 250001,
            该公司群组已存在 = 250002,
            解散公司群组失败 = 250003,
            不是公司群组管理员 = 250004,
            未加入任何公司 = 250005,
            您当前是公司群管理员_请先转让公司群管理员权限 = 250006,
            退出公司群组失败 = 250007,


            该会议不存在 = 310001,
            该会议已存在 = 310002,
            未能成功创建会议 = 310003,


            会议室人数已满 = 320001,
            会场建设中_请等待 = 320002,
            您不是参会人员_不能加入会议 = 320003,
            会议室已被占用 = 320004,

            未到会议时间_您可以在会议开始后进入会场 = 330001,
            该会议正在进行中 = 330002,
            该会议已结束 = 330003,
            该会议已取消 = 330004,
            该会议未开始=330005,
            您无法取消该会议=330006,
            您无法删除该会议=330007,

            参会人已存在=340001,
            参会人员至少为2人_请选择参会人员=340002,
            参会人已达上限=340003,

           该会议未对外开放参与权限=340004,

           会议室已存在=350001,
           会议室未找到=350002,
           会议室正在使用=350003,
           会议室已经过期了_请联系客服购买=350004,
           添加人数超过当前会议室规模_请重新选择=350005,
           您好_当前会议室仅支持5人免费使用_如需更多人使用_请联系销售人员_销售热线4000000000=350006,


            只有超级管理员和财务管理元可以修改=410001,
            文件格式错误=410002,
            未找到文件 = 410003,
            一次只允许上传单个文档=410004,
            您的文档存储空间不足=410005,


            生成会议文件失败=420001,


            转文件失败=430001,


            转音频文件失败=440001,


            转pdf文件失败=450001,


            转图片失败=450002,


            支付金额不合法_无法发起支付 = 510001,


            支付失败 = 530001,
            退款失败 = 530002,


            订单号不存在 = 610001,
            订单号已存在 = 610002,


            该商品不在出售范围内 = 620001,


            融云分享失败 = 700001,
            #endregion

        }
        
        /// <summary>
        /// Uses the same numbers as ReturnError_CN for many members. Some values carry other names
        /// here, for example 130001, 200017, 200028, 320001, 340002 and 350005. It has no members
        /// for 1500011 to 1500014.
        /// </summary>
        public enum ReturnError_US
        {
            #region
            [Description("操作成功")]
            操作成功 = 200,

            操作失败 = 100000,
            新增失败 = 100001,
            修改失败 = 100002,
            删除失败 = 100003,
            未知错误 = 110001,
            服务器内部错误 = 500,


            系统标识错误 = 120001,
            系统标识不存在 = 120002,
            授权信息有误 = 120003,


            /// <summary>
            /// Same number as 请输入正确的手机号 in ReturnError_CN, but named differently, so code matching
            /// on names must use the enum it targets.
            /// </summary>
            手机号码格式错误 = 130001,
            请求出现错误 = 8001,


            参数不能为空 = 140001,
            参数格式错误 = 140002,
            时间戳不合法 = 140003,
            类型转换错误 = 140004,
            提交数据异常 = 140005,
            请求方法错误 = 140006,
            JSON格式错误 = 140007,
            需要application或json请求 = 140008,
            参数的取值不是有效的值 = 140009,
            没有任何有效数据 = 140010,
            请及时更新APP = 140011,


            短信已发送_请勿重复操作 = 150001,
            验证码或已过期 = 150002,
            验证码错误 = 150003,
            不允许发送短信 = 150004,
            发送短信异常 = 150005,
            不支持该种类型的业务发送短信 = 150006,
            激活次数超出了最大安全次数_请24小时后重试 = 150007,
            激活码无效_请使用有效的激活码 = 150008,
            暂不支持赠送公司会议室功能=150009,


            第三方授权失败 = 160001,
            第三方回调失败 = 160002,
            签名认证错误 = 160003,
            生成签名发生异常 = 160004,
            无法连接VR服务器 = 160005,


            附件上传异常 = 170001,
            文件太大了 = 170002,


            生成token异常 = 200001,
            缺少授权信息 = 200002,
            授权信息失效 = 200003,
            授权信息验证失败_请重新登录 = 200004,

            扫码登录等待扫描 = 200005,
            扫码登录读取成功 = 200006,
            扫码登录授权成功 = 200007,
            拒绝扫码登录 = 200008,
            二维码已失效 = 200009,
            二维码过期_请刷新页面重新登录 = 20000901,

            请先在移动端登录 = 20000902,
            您已经在web端登录_请要不重复登录 = 20000903,
            还未登录 = 20000904,
            二维码未知错误 = 20000905,
            生成二维码发生异常 = 20000906,


            请初始化密码 = 2000010,
            账号多方登录 = 200011,
            账号不存在 = 200012,
            该手机号已注册 = 200013,
            账号未登陆 = 200014,
            账号已登陆 = 200015,
            登录失败 = 200016,

            /// <summary>
            /// 200017 here is 账号或者密码错误, while ReturnError_CN names the same value 账号密码不匹配_请重新输入.
            /// </summary>
            账号或者密码错误 = 200017,
            该账号已被禁止登录_请联系客服人员解禁 = 200018,
            手机号码已被其他账号绑定 = 200019,
            微信账号已被其他账号绑定 = 200020,

            只允许修改一次 = 200021,

            您的文档空间未激活 = 200022,
            您的文档空间已激活 = 200023,
            您的文档空间已满_请及时清理或开通VIP_享受更多空间 = 200024,
            您已经是Vip了 = 200025,
            账号信息有误_请联系客服 = 200026,
            旧密码错误 = 200027,
            /// <summary>
            /// 200028 is 密码错误 here but 密码为6至20位数字和字母组合 in ReturnError_CN, so the two enums give
            /// different wording for one code.
            /// </summary>
            密码错误 = 200028,
            该手机号或许未设置密码_请点击重置密码或使用其他方式登录 = 200029,
            头像必须为图片 = 200030,


            用户被禁用 = 210001,
            请使用微信重新授权 = 210002,
            已绑定微信 = 210003,
            有其它微信绑定 = 210004,
            用户未绑定微信 = 210005,
            绑定微信异常 = 210006,


            该群组不存在 = 220001,
            该群组已存在 = 220002,
            /// <summary>
            /// Like its counterpart in ReturnError_CN, this member has the same value, 220002, as
            /// 该群组已存在, so the two names stand for one value.
            /// </summary>
            退出群组失败 = 220002,
            解散群组失败 = 220003,
            不是管理员 = 220004,


            该联系人已在群组 = 230001,
            该联系人不是群组成员 = 230002,


            您没有此权限 = 240001,
            转让超管权限失败 = 240002,


            该公司群组不存在 = 250001,
            该公司群组已存在 = 250002,
            解散公司群组失败 = 250003,
            不是公司群组管理员 = 250004,
            未加入任何公司 = 250005,
            /// <summary>
            /// This member and the next are both 250006, so they are one value under two names.
            /// Read together they form the single message that ReturnError_CN keeps under 250006.
            /// </summary>
            管理员退出公司群组前= 250006,
            请先转让管理权限= 250006,
            退出公司群组失败 = 250007,


            该会议不存在 = 310001,
            该会议已存在 = 310002,
            未能成功创建会议 = 310003,


            /// <summary>
            /// 320001, 320003 and 340002 below are named differently than in ReturnError_CN, while
            /// their numbers are the same.
            /// </summary>
            会议时已经满员了 = 320001,
            会场建设中_请等待 = 320002,
            您不能参与该场会议 = 320003,
            会议室已被占用 = 320004,

            未到会议时间_您可以在会议开始后进入会场 = 330001,
            该会议正在进行中 = 330002,
            该会议已结束 = 330003,
            该会议已取消 = 330004,
            该会议未开始 = 330005,
            您无法取消该会议 = 330006,
            您无法删除该会议 = 330007,

            参会人已存在 = 340001,
            不能没有参会人 = 340002,
            参会人已达上限 = 340003,

            该会议未对外开放参与权限 = 340004,

            会议室已存在 = 350001,
            会议室未找到 = 350002,
            会议室正在使用 = 350003,
            会议室已经过期了_请联系客服购买 = 350004,
            超出了该会议室的最大人数限制_请更换会议室或重新选择参会人员 = 350005,
            您好_免费会议室最多支持5人参会_如需支持更多人的会议室请联系销售人员购买 = 350006,


            只有超级管理员和财务管理元可以修改 = 410001,
            文件格式错误 = 410002,
            未找到文件 = 410003,
            一次只允许上传单个文档 = 410004,
            您的文档存储空间不足 = 410005,


            生成会议文件失败 = 420001,


            转文件失败 = 430001,


            转音频文件失败 = 440001,


            转pdf文件失败 = 450001,


            转图片失败 = 450002,


            支付金额不合法_无法发起支付 = 510001,


            支付失败 = 530001,
            退款失败 = 530002,


            订单号不存在 = 610001,
            订单号已存在 = 610002,


            该商品不在出售范围内 = 620001,


            融云分享失败 = 700001,
            #endregion
        }

        /// <summary>
        /// 根据返回头得到错误信息
        /// </summary>
        /// <param name="head"></param>
        /// <returns></returns>
        internal static string GetErrorMessage(RestRequestHead head)
        {
            // ErrorMessage returns null for any code without a case. That null is what lets the
            // server's text through on the next line.
            string msg = ErrorMessage(head.Code);
            // A listed code always wins over the server text. For example, Code 200 gives 操作成功
            // whatever Msg says, while an unlisted code such as 999 returns head.Msg unchanged,
            // which may itself be null.
            return msg ?? head.Msg;
        }
        /// <summary>
        /// 根据错误码得到错误信息
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        static string ErrorMessage(int errorCode)
        {
            // The numbers in this switch follow their own scheme. For example, 140001 gives
            // 参数的取值不是有效的值 here, while ReturnError_CN names 140001 参数不能为空, so neither enum predicts
            // the text returned for a code.
            switch (errorCode)
            {
                case 200:
                    return "操作成功";
                case 500:
                    return "服务器内部错误";
                case 100000:
                    return "操作失败";
                case 100001:
                    return "新增失败";
                case 100002:
                    return "修改失败";
                case 100003:
                    return "删除失败";
                case 110001:
                    return "未知错误";
                case 120001:
                    return "系统标识错误";
                case 120002:
                    return "系统标识不存在";
                case 120003:
                    return "授权信息有误";
                case 130001:
                    return "请输入正确的手机号";
                case 8001:
                    return "请求出现错误";
                case 140000:
                    return "参数不能为空";
                case 140001:
                    return "参数的取值不是有效的值";
                case 140002:
                    return "视图转换过程发生了异常";
                case 140003:
                    return "系统接口请求超时";
                case 150000:
                    return "发送短信异常!";
                case 150001:
                    return "验证码已过期,请重新获取验证码!";
                case 150002:
                    return "验证码错误";
                case 150003:
                    return "不支持该种类型的业务发送短信";
                case 150004:
                    return "手机号已注册，请重新输入!";
                case 150005:
                    return "手机号已被其他账号绑定";
                case 150006:
                    return "该手机号已注册，请使用账号在手机端登录后，在“设置”页面绑定微信!";
                case 150007:
                    return "手机号尚未注册，请重新输入!";
                case 150008:
                    return "手机号尚未绑定微信，请重新输入!";
                case 150009:
                    return "手机号尚未注册，请重新输入!";
                case 150010:
                    return "手机号码格式错误!";
                case 160005:
                    return "无法连接VR服务器!";
                case 170000:
                    return "激活码无效，请使用有效的激活码!";
                case 170001:
                    return "激活次数超出了最大安全次数，请24小时候重试!";
                case 200001:
                    return "认证签名有误!";
                case 200002:
                    return "缺少授权信息!";
                case 200003:
                    return "生成签名发生异常!";
                // This is the only case that acts as well as returning text: SessionExpired
                // brings the login screen back on the UI thread.
                case 200004:
                    //授权信息失效
                    SessionExpired();
                    // When called off the UI thread, SessionExpired has only queued its work at
                    // this point. The caller can therefore get this text before the windows are
                    // closed and the login screen appears.
                    return "授权信息验证失败,请重新登录!";
                case 200005:
                    return "系统标识错误!";
                case 200006:
                    return "授权信息有误!";
                case 200007:
                    return "密码错误!";
                case 210000:
                    return "账号已被锁定!";
                case 210002:
                    return "账号不存在!";
                case 210003:
                    return "该账号已存在!";
                case 210004:
                    return "请初始化密码!";
                case 210005:
                    return "账号信息有误，请联系客服!";
                case 210006:
                    return "旧密码错误!";
                case 210007:
                    return "该手机号或许未设置密码,请点击重置密码或使用其他方式登录!";
                case 210008:
                    return "手机号码已被其他账号绑定!";
                case 210009:
                    return "微信账号已被其他账号绑定!";
                case 220000:
                    return "需要使用微信重新授权!";
                case 220001:
                    return "账号已绑定微信!";
                case 220003:
                    return "绑定微信时发生了异常!";
                case 220004:
                    return "解绑绑定微信时发生了异常!";
                case 230000:
                    return "添加通讯录成员时发生了异常!";
                case 230001:
                    return "删除通讯录成员时发生了异常!";
                case 240000:
                    return "二维码已失效!";
                case 240001:
                    return "二维码过期，请刷新页面重新登录!";
                case 250003:
                    return "退出公司群组发生了异常!";
                case 250004:
                    return "不是公司群组管理员!";
                case 250005:
                    return "未加入任何公司!";
                case 250006:
                    return "您当前是公司群管理员,请先转让公司群管理员权限!";
                case 310000:
                    return "该会议不存在!";
                case 310001:
                    return "该会议已存在!";
                case 310002:
                    return "您没有操作权限!";
                case 320000:
                    return "会议室人数已满!";
                case 320001:
                    return "会场建设中,请等待!";
                case 320002:
                    return "您不是参会人员,不能加入会议!";
                case 320003:
                    return "会议室已被占用!";
                case 320004:
                    return "该会议不对外开放参与权!";
                case 320005:
                    return "删除参会人员发生了异常!";
                case 330000:
                    return "未到会议时间,您可以在会议开始后进入会场!";
                case 330001:
                    return "该会议已结束!";
                case 330002:
                    return "会议已取消!";
                case 350002:
                    return "会议室未找到!";
                case 350004:
                    return "会议室已经过期了,请联系客服购买!";
                case 350005:
                    return "添加人数超过当前会议室规模,请重新选择!";
                case 350006:
                    return "您好,当前会议室仅支持5人免费使用。如需更多人使用,请联系销售人员。销售热线4000000000";
                case 410000:
                    return "附件上传异常!";
                case 410001:
                    return "未找到文件!";
                case 410002:
                    return "一次只允许上传单个文档!";
                case 410003:
                    return "您的文档存储空间不足!";
                case 410004:
                    return "没有检测到文件或不是有效的头文件!";
            }
            // Null rather than an empty string, so that the ?? in GetErrorMessage can tell "no
            // entry" apart from a real message.
            return null;
        }

        /// <summary>
        /// 授权信息失效: 关闭其他窗口, 回到登录界面. It touches WPF windows, so it runs on the UI
        /// thread (replies of async calls come on a worker thread), and in a method of its own, so
        /// the code lookup above needs no WPF type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void SessionExpired()
        {
            // With no WPF application or no MainWindow.Instance there is nothing to close or log
            // out. The method returns quietly, and the caller still receives the 200004 text.
            if (System.Windows.Application.Current == null || MainWindow.Instance == null)
                return;
            // CheckAccess is false on any thread other than the dispatcher's, and in that case the
            // whole method is queued instead of touching windows.
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                // The queued call runs SessionExpired again from the top on the UI thread, so the
                // null checks above are repeated there before any window is used.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(SessionExpired));
                return;
            }
            // Already at the login screen: another reply of the same session got here first.
            if (MainWindow.Instance.Vm.IsLogin)
                return;
            foreach (System.Windows.Window window in System.Windows.Application.Current.Windows)
            {
                // The login window is recognised only by its Title text. Changing that title would
                // make this loop close the login window too.
                if (window.Title == "登录")
                    continue;
                // MainWindow stays open because the next two calls run on it to end the session
                // and show login.
                if (window == MainWindow.Instance)
                    continue;
                // Every other window is closed, whatever its kind, including dialogs opened by
                // other parts of the app.
                window.Close();
            }
            //关闭会话窗口！
            MainWindow.Instance.LoginOutPutALLOver();
            // Runs only after LoginOutPutALLOver has returned, so login starts from whatever state
            // that call leaves.
            MainWindow.Instance.Login(false);
        }
    }
}
