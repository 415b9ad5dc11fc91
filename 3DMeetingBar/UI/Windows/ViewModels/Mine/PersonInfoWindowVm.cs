/*
 * Backs the personal-info window: it loads the current user from the server into bound properties
 * and sends edits of name, position and avatar back. A null return means success and any other
 * return is the error text. GetUserInfoById should run first, because UpdateUserInfo falls back to
 * the loaded Name, Position and server avatar for any argument passed as null. UpdateHeadImg
 * uploads a file and then goes through UpdateUserInfo. Successful calls also write shared
 * ServicesManagers state.
 */
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.Windows.ViewModels.Mine
{
    /// <summary>
    /// 个人信息窗口视图模型
    /// </summary>
    internal class PersonInfoWindowVm : ViewModelBase
    {
        /// <summary>
        /// 服务器上的头像地址(本地显示的 HeadImg 可能是刚上传的本地文件)
        /// </summary>
        private string serverHeadImg;

        private bool bindPhone;
        public bool BindPhone
        {
            get { return bindPhone; }
            set { bindPhone = value; OnPropertyChanged("BindPhone"); }
        }

        private string areaCode;
        public string AreaCode
        {
            get { return areaCode; }
            set { areaCode = value; OnPropertyChanged("AreaCode"); }
        }

        private string mobile;
        public string Mobile
        {
            get { return mobile; }
            set { mobile = value; OnPropertyChanged("Mobile"); }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }

        private string position;
        public string Position
        {
            get { return position; }
            set { position = value; OnPropertyChanged("Position"); }
        }

        private string headImg;
        public string HeadImg
        {
            get { return headImg; }
            set { headImg = value; OnPropertyChanged("HeadImg"); }
        }

        private bool isEditName;
        public bool IsEditName
        {
            get { return isEditName; }
            set { isEditName = value; OnPropertyChanged("IsEditName"); }
        }

        private bool isEditPosition;
        public bool IsEditPosition
        {
            get { return isEditPosition; }
            set { isEditPosition = value; OnPropertyChanged("IsEditPosition"); }
        }

        /// <summary>
        /// 读取当前用户信息; 取不到时显示已有的信息
        /// </summary>
        public void GetUserInfoById()
        {
            var detail = ServicesManagers.UserDetail;
            // With no cached user an empty id is sent; a failed reply falls back to the cached
            // detail.
            var reply = NornalFunc.Instance.GetUserDetail(detail == null ? "" : detail.id);
            if (ReplyError(reply) == null && reply.Body != null)
            {
                detail = reply.Body;
                // The fresh detail is stored locally and replaces the shared one before the
                // properties are set.
                PersonInfoHelper.Instance.ModifyPersonInfo(detail);
                ServicesManagers.UserDetail = detail;
            }
            // When neither the server nor the cache has a user, the bound properties keep their
            // old values.
            if (detail == null) return;

            Name = detail.realName;
            Position = detail.position;
            HeadImg = detail.headImg;
            serverHeadImg = detail.headImg;
            AreaCode = detail.areaCode;
            Mobile = detail.mobile;
        }

        /// <summary>
        /// 修改姓名/职位/头像, 传 null 的项不变
        /// </summary>
        public string UpdateUserInfo(string name, string position, string headImg)
        {
            string newName = name ?? Name;
            string newPosition = position ?? Position;
            // The avatar falls back to serverHeadImg, not HeadImg, because HeadImg may hold a
            // local file path after UpdateHeadImg.
            string newHeadImg = headImg ?? serverHeadImg;
            var reply = NornalFunc.Instance.UpdateUserInfo(newName, newPosition, newHeadImg);
            string error = ReplyError(reply);
            if (error != null) return error;

            // Local state changes only after the server accepts the update, so a failed call
            // leaves the window unchanged.
            Name = newName;
            Position = newPosition;
            serverHeadImg = newHeadImg;
            if (ServicesManagers.UserDetail != null)
            {
                ServicesManagers.UserDetail.realName = newName;
                ServicesManagers.UserDetail.position = newPosition;
            }
            return null;
        }

        /// <summary>
        /// 上传头像并设为自己的头像
        /// </summary>
        public string UpdateHeadImg(string filePath)
        {
            var reply = NornalFunc.Instance.UpdateHeadImg(filePath);
            string error = ReplyError(reply);
            if (error != null) return error;
            // A success reply that holds no file still counts as failure.
            if (reply.Body == null || reply.Body.Count == 0) return "头像上传失败。";

            // Name and position are passed as null so only the avatar changes; the first returned
            // filePath becomes the server address.
            error = UpdateUserInfo(null, null, reply.Body[0].filePath);
            if (error != null) return error;
            // The window then shows the local file, while serverHeadImg keeps the server path for
            // later updates.
            HeadImg = filePath;
            return null;
        }

        /// <summary>
        /// 获取三维形象的解锁信息
        /// </summary>
        public string GetMemberKey()
        {
            // Needs ServicesManagers.UserDetail to be set, and needs a reply body once no error is
            // reported.
            var reply = NornalFunc.Instance.GetMemberKey(ServicesManagers.UserDetail.id);
            string error = ReplyError(reply);
            if (error != null) return error;
            ServicesManagers.memberKey = reply.Body.memberKey;
            return null;
        }
    }
}
