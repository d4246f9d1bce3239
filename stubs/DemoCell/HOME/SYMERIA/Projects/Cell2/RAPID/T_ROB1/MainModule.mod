! Demo cell of the simulated controller: program module MainModule of task T_ROB1 in project
! Cell2 (not loaded): one cycle, one part and one setup entry, no stations.
MODULE MainModule
    ! The project this program belongs to (read from the first task only).
    PERS projectinfo MT_piProject := ["Cell2","Bolt production without stations","0.9","2024-03-02"];
    TASK PERS cycledata MT_CycleList{2} := [["Bolts","4",1,0,0,0,0,0],["","",0,0,0,0,0,0]];
    PERS partdata pdBolt := ["Bolt","rBolt","",FALSE,21,5,0,-1,[-1,-1,-1,-1,-1,-1,-1,-1],"bolt.png",[0.3,[0,0,10],[1,0,0,0],0,0,0],""];
    PERS menudata mnHomeAll := ["Home position","Robot","","rHomeAll","",255,FALSE,0,3,0];

    PROC main()
        IF MT_nNextCycleGUI > 0 THEN
            MT_nCurrentCycle := MT_nNextCycleGUI;
            MT_nNextCycleGUI := -1;
            %MT_pdCurrentPart.routine%;
        ENDIF
    ENDPROC

    PROC rBolt()
        TPWrite "Bolt";
    ENDPROC

    PROC rHomeAll()
        TPWrite "Loader at home";
    ENDPROC
ENDMODULE
