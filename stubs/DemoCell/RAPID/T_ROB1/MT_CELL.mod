! Demo cell of the simulated controller: program module MT_CELL of task T_ROB1, part of project
! Cell1. Stations with their signals, variables and applications, the robot tile's signals and
! variables, the info line, the signal pages, the gripper and the hot-edit groups.
MODULE MT_CELL
    PERS stationdata ST1 := ["ST1","Lathe 1","CNC lathe","lathe.png","diST1_Ready","diST1_Busy","diST1_Error !*DoorClosed","",TRUE,TRUE,1,1];
    PERS stationsignal ST1_SIGNALS{4} := [["Door closed","diST1_DoorClosed","DoorClosed"],
        ["Open door","doST1_OpenDoor","OpenDoor"],["Feed override","aoST1_Feed",""],["","",""]];
    PERS stationvariable ST1_VARIABLES{3} := [["Spindle speed","nSpindleSpeed","MT_CELL","",0,6000,TRUE,FALSE,TRUE,1000,0],
        ["Coolant on","bCoolant","","",0,0,TRUE,TRUE,FALSE,0,0],["NC program","stNcProgram","","",0,0,TRUE,FALSE,FALSE,0,0]];
    PERS stationvariable ST1_VARIABLES2{2} := [["Parts produced","nPartCount","","",0,0,FALSE,FALSE,TRUE,0,0],
        ["Spindle load [%]","nSpindleLoad","","",0,0,FALSE,FALSE,FALSE,0,0]];
    PERS stationapp ST1_APPLICATIONS{1} := [["Lathe panel","","LathePanel.dll","DRAVEVIO.Robotics.Tps.LathePanel","LathePanel"]];
    PERS stationdata ST2 := ["ST2","Mill","CNC milling machine","mill.png","diST2_Ready &DoorClosed","diST2_Busy","","diST2_Enable",TRUE,TRUE,5,1];
    PERS stationsignal ST2_SIGNALS{2} := [["Door closed","diST2_DoorClosed","DoorClosed"],["Program number","goST2_Program","PrgNo"]];
    PERS stationvariable ST2_VARIABLES1{1} := [["Mill feed","nMillFeed","","",0,100,TRUE,FALSE,TRUE,50,0]];
    PERS stationvariable ST2_VARIABLES3{1} := [["Mill tool","nMillTool","","",1,24,TRUE,FALSE,FALSE,0,0]];
    PERS stationvariable ST2_VARIABLES4{1} := [["Parts produced","nPartCount","","",0,0,FALSE,FALSE,TRUE,0,0]];
    PERS stationsignal ROBOT_SIGNALS{3} := [["Go home","doT_ROB1_GoHome",""],["At home","diT_ROB1_AtHome",""],["Part in jaws","diGrip1Part",""]];
    PERS stationvariable ROBOT_VARIABLES{2} := [["Speed override","nSpeedOverride","","",10,100,TRUE,TRUE,TRUE,100,0],
        ["Cycles since start","dnCycleCount","","",0,0,TRUE,FALSE,TRUE,0,0]];
    PERS num nSpindleSpeed := 2400;
    PERS bool bCoolant := TRUE;
    PERS string stNcProgram := "O1001";
    PERS num nPartCount := 128;
    PERS num nMillFeed := 80;
    PERS num nMillTool := 3;
    VAR num nSpindleLoad := 35;
    PERS num nSpeedOverride := 100;
    PERS dnum dnCycleCount := 1024;
    PERS infodata MT_InfoView{3} := [["Parts produced","nPartCount","",""],["Spindle speed","nSpindleSpeed","MT_CELL",""],["","","",""]];
    PERS signalpage spGripper := ["Gripper",1,"doGrip1Open","doGrip1Close","doGrip1Vac","diGrip1Opened","diGrip1Closed","diGrip1Part"];
    PERS signalpage spCell := ["Cell",2,"doMT_MotorsOn","doMT_ResetEStop","doT_ROB1_GoHome","goT_ROB1_OpMode","giT_ROB1_PrgNo","aoST1_Feed"];
    PERS signalpage spLathe := ["Cell",3,"diST1_Ready","diST1_Busy","diST1_Error","doST1_OpenDoor","",""];
    PERS grpdata grJaws := ["Jaws",-1,TRUE,0.5,FALSE,FALSE,["doGrip1Close",0,"doGrip1Open",0,"Close","Open"],
        ["Jaws","diGrip1Closed","diGrip1Opened"],["","",""],["","",""],["","",""]];
    PERS grpdata grVacuum := ["Vacuum",-1,TRUE,0.2,TRUE,FALSE,["doGrip1Vac",0,"",0,"Suck",""],
        ["","",""],["","",""],["","",""],["","",""]];
    PERS grppart gpSensors := ["Part sensors",-1,["Part in jaws","diGrip1Part"],["Jaws closed","diGrip1Closed"],
        ["",""],["",""],["",""],["",""],["",""],["",""]];
    PERS grpseq gsGrip{3} := [[0,1,"grJaws","grVacuum","","","","","0.5"],[1,0,"grJaws","","","","","","0"],
        [0,0,"","","","","","",""]];
    PERS hoteditdata hePick{2} := [["Pick shaft","","&","rPick_&","pApp_&,pPick_&","pDep_&",""],["","","","","","",""]];
    PERS hoteditdata heLathe_T1{1} := [["Load lathe","","MT_PART_T1","","pLathe_T1","",""]];
ENDMODULE
