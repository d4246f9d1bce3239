! Demo cell of the simulated controller: program module MT_CELL of task T_ROB2, part of project
! Cell1. The washer station, the info line, a signal page and the unloader's gripper.
MODULE MT_CELL
    PERS stationdata ST3 := ["ST3","Washer","Parts washer","washer.png","diST3_Ready","doST3_Pump","diST3_Error","",TRUE,FALSE,1,2];
    PERS stationsignal ST3_SIGNALS{2} := [["Pump","doST3_Pump","Pump"],["Fault","diST3_Error",""]];
    PERS stationvariable ST3_VARIABLES{1} := [["Wash time [s]","nWashTime","","",5,120,TRUE,TRUE,TRUE,30,0]];
    PERS num nWashTime := 45;
    PERS infodata MT_InfoView{2} := [["Wash time [s]","nWashTime","",""],["","","",""]];
    PERS signalpage spWasher := ["Washer",1,"doST3_Pump","diST3_Ready","diST3_Error","doGrip2Close","doGrip2Open","diGrip2Closed"];
    PERS grpdata grHook := ["Hook",-1,TRUE,0.3,FALSE,FALSE,["doGrip2Close",0,"doGrip2Open",0.5,"Close","Open"],
        ["Hook","diGrip2Closed",""],["","",""],["","",""],["","",""]];
ENDMODULE
