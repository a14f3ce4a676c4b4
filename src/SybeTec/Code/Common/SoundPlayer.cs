using System;

namespace SybeTec.Code.Common
{
    /// <summary>
    /// 播放提醒声音
    /// </summary>
    public static class SoundPlayer
    {
        public static void PlaySoundFile(string file)
        {
            try
            {
                new System.Media.SoundPlayer(file).Play();
            }
            catch (Exception ex)
            {
                LogHelper.Log("--播放声音异常:" + file + " " + ex.Message);
            }
        }
    }
}
