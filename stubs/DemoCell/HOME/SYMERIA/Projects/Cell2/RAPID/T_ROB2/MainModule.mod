! Demo cell of the simulated controller: program module MainModule of task T_ROB2 in project
! Cell2 (not loaded): the unloader only waits.
MODULE MainModule
    TASK PERS cycledata MT_CycleList{1} := [["","",0,0,0,0,0,0]];

    PROC main()
        WaitTime 1;
    ENDPROC
ENDMODULE
