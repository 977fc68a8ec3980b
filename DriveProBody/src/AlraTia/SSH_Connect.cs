#region using

//.NET Libraries
using Renci.SshNet;
using System.Diagnostics.Eventing.Reader;
using System.IO.Compression;
using System.Net.Sockets;

#endregion using

namespace DriveProBody.AlraTia
{
    #region public enum SSH_Connect
    /// <summary>
    /// 도킹에 대한 결과를 나타낸다. 
    /// </summary>
    public enum SSH_Connect
    {
        /// <summary>
        /// 지정된 아이피로 접속이 되면 True
        /// </summary>
        Success = 0,


        /// <summary>
        /// 도킹을 시도한 컨트롤센터에서 Online 응답을 받았다면 True
        /// </summary>
        Online = 1,


        /// <summary>
        /// 도킹에 실패하거나 Online 상태가 아니라면 False
        /// </summary>
        Offline = 2,


        /// <summary>
        /// 도킹에 실패하거나 IP가 일치하지 않면 False.
        /// </summary>
        NotMatchIP = 3,


        /// <summary>
        /// 도킹을 시도한 곳이 컨트롤센터가 아닌경우
        /// </summary>
        NotControlCenter = 4
    }
    #endregion public enum SSH_Connect
}
