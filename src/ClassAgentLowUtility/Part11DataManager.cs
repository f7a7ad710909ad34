/*
 * Holds one process-wide, writable tool setting that stays None until the host sets it (Program
 * sets ClassAgent for its classagent argument); the two checks compare exactly against it.
 */
namespace WingSALD_II.ClassAgentLowUtility
{
    /// <summary>   動作中の認証ツール </summary>
    public static class Part11DataManager
    {
        public enum AttestTool
        {
            None,
            ClassAgent,
            LabSolutions
        }

        /// <summary>   ホストが起動時に設定する </summary>
        public static AttestTool CurrentAttestTool = AttestTool.None;

        public static bool IsClassAgentAttestTool()
        {
            return CurrentAttestTool == AttestTool.ClassAgent;
        }

        public static bool IsLabSolutionsAttestTool()
        {
            return CurrentAttestTool == AttestTool.LabSolutions;
        }
    }
}
