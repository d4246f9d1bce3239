! Demo cell of the simulated controller: program module MainModule of task T_ROB2, part of
! project Cell1. The main routine, the routines of parts and menus, the cycle list, the parts
! and the service and setup menus of the unloader robot.
MODULE MainModule
    TASK PERS cycledata MT_CycleList{3} := [["Unload","4",1,0,0,0,0,0],["Wash","5",2,3,1,5,0,0],["","",0,0,0,0,0,0]];
    PERS partdata pdHousing := ["Housing","rHousing","",FALSE,11,4,0,2,[5,-1,-1,-1,-1,-1,-1,-1],"housing.png",[3,[0,0,40],[1,0,0,0],0,0,0],""];
    PERS partdata pdFrame := ["Frame","rFrame","T_ROB1:T_ROB2",TRUE,3,3,0,-1,[-1,-1,-1,-1,-1,-1,-1,-1],"frame.png",[6,[0,0,80],[1,0,0,0],0,0,0],""];
    PERS menudata mnPurge := ["Purge washer","Washer","","rPurge","",255,TRUE,92,1,0];
    PERS menudata mnSyncRobots := ["Synchronise robots","Robot","","rSyncRobots","T_ROB1:T_ROB2",255,FALSE,0,3,0];

    PROC main()
        ! Runs what the pendant asked for: a setup routine, a service entry or the next cycle.
        IF MT_stSetupRoutine <> "" THEN
            IF MT_stSetupRoutine <> "-BLOCK-" %MT_stSetupRoutine%;
            MT_stSetupRoutine := "";
        ELSEIF MT_mnRunMenuData.procname <> "" THEN
            MT_nCycleStatus := 28;
            %MT_mnRunMenuData.procname%;
            MT_mnRunMenuData := ["","","","","",-1,FALSE,-1,-1,-1];
        ELSEIF MT_nNextCycleGUI > 0 THEN
            MT_nCurrentCycle := MT_nNextCycleGUI;
            MT_nNextCycleGUI := -1;
            MT_nCycleStatus := 23;
            %MT_pdCurrentPart.routine%;
            MT_nLastCycle := MT_nCurrentCycle;
        ENDIF
        MT_nCycleStatus := 22;
    ENDPROC

    PROC rHousing()
        MT_stActiveStation := "ST3";
        SetDO doST3_Pump, 1;
        MT_stActiveStation := "";
    ENDPROC

    PROC rFrame()
        TPWrite "Frame: taken over from the loader";
    ENDPROC

    PROC rPurge()
        PulseDO \PLength:=2, doST3_Pump;
    ENDPROC

    PROC rSyncRobots()
        TPWrite "Unloader synchronised";
    ENDPROC
ENDMODULE
