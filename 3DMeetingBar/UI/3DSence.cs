namespace _3DMeetingBar.UI
{
    enum TdState
    {
        /// <summary>
        /// Stop and OpenWindow share the value 1, so the two cannot be told apart once cast, and
        /// Init continues at 2.
        /// </summary>
        None,
        Stop = 1,
        OpenWindow = 1,
        Init,
        Running,
        StartCloseWindow,
        ClosingWindow,
        Close3dOk,
        CreateFail

    }
    /// <summary>
    /// 会议类型
    /// </summary>
    public enum TdWindowType
    {
        /// <summary>
        /// 会议室
        /// </summary>        
        MeetingRoom,
        /// <summary>
        /// 电子海报设置
        /// </summary>
        SetTdImage,
        /// <summary>
        /// 公共接待室
        /// </summary>        
        ReceptionRoom,
        /// <summary>
        /// 他人接待室
        /// </summary>        
        OtherReceptionRoom,
        /// <summary>
        /// 活动设置
        /// </summary>        
        LSRoom = 281
    }
}
