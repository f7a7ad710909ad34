// The host's part: runs the login controllers' jobs in one process, in order, on the user that
// login handed back, and prints one line for each.
// Usage: Example.exe [classagent] JOB...   JOB: init login togglelock unlock unlockthread
//        lockscreen chgpwd:OLD:NEW reload logout
using System;
using System.Linq;
using AxLSSSmzAtstExLib;
using WingSALD_II.AtstUser;
using WingSALD_II.ClassAgentLowUtility;
using WingSALD_II.LSSSmzAtstLoginUIController;
using WingSALD_II.LSSSolleniaAtstLoginUIController;
using WingSALD_II.SolleniaAtstUser;

/// <summary>
/// Not a valid line anchor. This header line is not a comment target; see the entries below.
/// </summary>
static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        // The classagent flag may stand anywhere among the arguments; it is set before any job
        // runs and is skipped by the job loop below.
        if (args.Contains("classagent"))
        {
            Part11DataManager.CurrentAttestTool = Part11DataManager.AttestTool.ClassAgent;
        }
        // One user object is shared by all jobs; login takes it by ref and may replace it, and
        // later jobs then work on the replacement.
        IAtstUser user = new SolleniaAtstUser();
        var hidden = new LSSSmzAtstHiddenUIController();
        // The hidden form and the core are built once and reused by every chgpwd and reload job.
        var core = new LSSSmzAtstControlCore(hidden, new AxLSSSmzAtstEx());
        foreach (string job in args.Where(a => a != "classagent"))
        {
            // Splits the job on colons, e.g. chgpwd:a1:b2 gives chgpwd, a1 as the old password and
            // b2 as the new one.
            string[] part = job.Split(':');
            // Cast again on each pass so the printed names follow a user that login replaced.
            var solleniaUser = (SolleniaAtstUser)user;
            bool result;
            switch (part[0])
            {
                case "init": result = new LSSSolleniaAtstLoginUIControllerForm().Init(); break;
                case "login": result = new LSSSolleniaAtstLoginUIControllerForm().Login(ref user); break;
                case "togglelock": result = new LSSSolleniaAtstLoginUIControllerForm().ToggleLock(user); break;
                case "unlock": result = new LSSSolleniaAtstLoginUIControllerForm().Unlock(user); break;
                case "unlockthread": result = LSSSolleniaAtstLoginUIControllerForm.UnlockOnWorkThread(solleniaUser); break;
                case "lockscreen": result = new LSSSmzAtstLockingUIControllerForm().Locking(user); break;
                // The new password is passed twice, as the new value and as its confirmation.
                case "chgpwd": result = core.ChangePasswordBackground(solleniaUser, part[1], part[2], part[2], hidden, new AxLSSSmzAtstEx()); break;
                case "reload": result = core.ReloadUserConfigBackground(solleniaUser, hidden, new AxLSSSmzAtstEx()); break;
                case "logout": result = new LSSSolleniaAtstLoginUIControllerForm().Logout(); break;
                // An unknown job ends the run with exit code 2; the jobs before it have already
                // run and printed.
                default: Console.WriteLine("unknown job: " + job); return 2;
            }
            Console.WriteLine("{0}: {1} (user '{2}', full name '{3}')", job, result, solleniaUser.UserID, solleniaUser.UserFullName);
        }
        // Returns 0 even when jobs returned false; their results are only printed.
        return 0;
    }
}
