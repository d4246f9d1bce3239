! Demo cell of the simulated controller: program module MainModule of task T_ROB1, part of
! project Cell1. The main routine, the routines of parts and menus, the cycle list, the parts
! and the service and setup menus of the loader robot.
MODULE MainModule
    ! The project this program belongs to (read from the first task only).
    PERS projectinfo MT_piProject := ["Cell1","Demo machine tending cell","1.0","2024-01-15"];
    TASK PERS cycledata MT_CycleList{5} := [["Production","4",1,0,0,0,0,0],
        ["Warm-up","1",2,1,3,0,1,0],["Measure part","2",3,2,1,0,0,0],
        ["Clean chuck","5",4,3,1,10,0,0],["","",0,0,0,0,0,0]];
    PERS partdata pdShaft := ["Shaft","rShaft","",FALSE,1,1,0,-1,[4,-1,-1,-1,-1,-1,-1,-1],"shaft.png",[2.5,[0,0,60],[1,0,0,0],0,0,0],""];
    PERS partdata pdFlange := ["Flange","rFlange","",FALSE,2,2,0,1,[4,7,-1,-1,-1,-1,-1,-1],"flange.png",[1.2,[0,0,20],[1,0,0,0],0,0,0],""];
    PERS partdata pdFrame := ["Frame","rFrame","T_ROB1:T_ROB2",TRUE,3,3,0,-1,[-1,-1,-1,-1,-1,-1,-1,-1],"frame.png",[6,[0,0,80],[1,0,0,0],0,0,0],""];
    PERS menudata mnChangeJaws := ["Change jaws","Gripper","jaws.png","rChangeJaws","",255,TRUE,90,1,0];
    PERS menudata mnCleanChuck := ["Clean chuck","Lathe","","rCleanChuck","",3,FALSE,91,1,0];
    PERS menudata mnToService := ["Move to service position","Robot","","rToService","",255,FALSE,0,2,0];
    PERS menudata mnCalibTool := ["Calibrate tool","Robot","","rCalibTool","",255,FALSE,0,3,0];
    PERS menudata mnSyncRobots := ["Synchronise robots","Robot","","rSyncRobots","T_ROB1:T_ROB2",255,FALSE,0,3,0];

    PROC main()
        MoveJ pApp_T1, v1000, z50, tool0;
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

    PROC rShaft()
        rPick_T1;
        rLoadLathe_T1;
        nPartCount := nPartCount + 1;
    ENDPROC

    PROC rFlange()
        rPick_T1;
        nPartCount := nPartCount + 1;
    ENDPROC

    PROC rFrame()
        TPWrite "Frame: handed over to the unloader";
    ENDPROC

    PROC rChangeJaws()
        TPWrite "Change the jaws of the loader gripper";
    ENDPROC

    PROC rCleanChuck()
        SetDO doST1_OpenDoor, 1;
    ENDPROC

    PROC rToService()
        TPWrite "Moving to the service position";
    ENDPROC

    PROC rCalibTool()
        TPWrite "Calibrating the loader tool";
    ENDPROC

    PROC rSyncRobots()
        TPWrite "Loader synchronised";
    ENDPROC
ENDMODULE
